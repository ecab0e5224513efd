using System.Collections.Specialized;

namespace TalreRia
{
    /// <summary>
    /// Represents a client requesting to create or modify its user account
    /// </summary>
    public class UserUpdateRequest : TokenRequest
    {
        public UserUpdateRequest(NameValueCollection userData):
            base(Verb.POST,"api/user/update",userData)
        {
                        
        }
    }
}
