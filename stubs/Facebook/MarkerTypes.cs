// Stand-in for Facebook SDK types that its interfaces name and nothing calls: markers only, no members.
namespace Facebook.Unity
{
	public interface IFacebook
	{
	}

	public interface IFacebookCallbackHandler
	{
	}

	public interface IAppInviteResult : IResult
	{
	}
}
