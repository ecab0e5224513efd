// Stand-in for the Facebook SDK's AccessToken: there is never a current token.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken
		{
			get { return null; }
		}

		public string UserId { get; private set; }
		public string TokenString { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}
}
