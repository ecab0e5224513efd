// Stand-in for the PubNub SDK's PubnubClientError: what a failed request reports (the local client raises none).
using System;

namespace PubNubMessaging.Core
{
	public class PubnubClientError
	{
		public int StatusCode { get; set; }
		public string Description { get; set; }
		public string Channel { get; set; }
		public DateTime ErrorDateTimeGMT { get; set; }
		public PubnubErrorSeverity Severity { get; set; }
		public PubnubMessageSource MessageSource { get; set; }
		public Exception DetailedDotNetException { get; set; }
		public bool IsDotNetException { get; set; }
	}
}
