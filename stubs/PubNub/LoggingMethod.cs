// Stand-in for the PubNub SDK's LoggingMethod: the log levels a client can be set to.
namespace PubNubMessaging.Core
{
	public class LoggingMethod
	{
		public enum Level
		{
			Off,
			Error
		}
	}
}
