// Stand-in for CloudOnce types that its interfaces name and nothing calls: markers only, no members.
namespace Trollpants.CloudOnce
{
	public class CloudRequestResult<T>
	{
	}
}

namespace Trollpants.CloudOnce.Internal
{
	public class JSONObject
	{
	}

	public class GenericLeaderboardsWrapper
	{
	}

	public class GenericAchievementsWrapper
	{
	}
}
