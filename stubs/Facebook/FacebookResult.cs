// Stand-in for the Facebook SDK's result objects: an answer with no data, only an error.
using System.Collections.Generic;

namespace Facebook.Unity
{
	internal class FacebookResult : ILoginResult, IGraphResult
	{
		public FacebookResult(string error, bool cancelled)
		{
			Error = error;
			Cancelled = cancelled;
			ResultDictionary = new Dictionary<string, object>();
			ResultList = new List<object>();
			RawResult = "";
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }
		public IList<object> ResultList { get; private set; }

		/// <summary>Always null: nobody is logged in.</summary>
		public AccessToken AccessToken
		{
			get { return null; }
		}
	}
}
