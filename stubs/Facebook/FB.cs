// Stand-in for the Facebook SDK's FB: never logged in; a login is answered at once as cancelled, a Graph call with an error.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsLoggedIn
		{
			get { return false; }
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			callback(new FacebookResult("facebook unavailable", true));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
		{
			callback(new FacebookResult("facebook unavailable", false));
		}
	}
}
