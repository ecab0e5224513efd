// Stand-in for UnityEngine.WWWForm: form fields sent as application/x-www-form-urlencoded.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value));
        }

        public byte[] data
        {
            get { return Encoding.ASCII.GetBytes(string.Join("&", fields)); }
        }

        /// <summary>A new dictionary on every call, so callers may add to it.</summary>
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
