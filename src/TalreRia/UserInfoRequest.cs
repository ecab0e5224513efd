namespace TalreRia
{
    /// <summary>
    /// Gets information about the current user
    /// </summary>
    public class UserInfoRequest : TokenRequest
    {
        public UserInfoRequest():
            base(Verb.GET,"api/user")
        {

        }
    }
}
