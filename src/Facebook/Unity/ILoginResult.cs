/*
 * Login result that exposes the access token the login produced.
 */
using Facebook.Unity;

namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
