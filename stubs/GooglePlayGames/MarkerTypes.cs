// Stand-in for Google Play Games types that its interface files name and nothing calls: markers only, no members.
namespace GooglePlayGames
{
	public class PlayGamesLocalUser
	{
		public class PlayerStats
		{
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
	}

	public enum ResponseStatus
	{
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEvent
	{
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}

	public class TurnBasedMatch
	{
	}
}

namespace GooglePlayGames.BasicApi.Nearby
{
	public struct EndpointDetails
	{
	}
}

namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration
	{
	}
}

namespace GooglePlayGames.OurUtils
{
	public class TokenClient
	{
	}
}
