// Stand-in for UnityEngine.Networking.UnityWebRequest and its older Experimental name: only a parameter type in the game.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public string error { get; protected set; }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return new Dictionary<string, string>();
        }
    }
}

namespace UnityEngine.Experimental.Networking
{
    public class UnityWebRequest : UnityEngine.Networking.UnityWebRequest
    {
    }
}
