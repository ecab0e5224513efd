/*
 * Sends notification requests to the server: each public method passes one fixed endpoint path,
 * the caller's success and error callbacks and its arguments as alternating key and value strings
 * to NetMsg.Send. No state is kept between calls, and results come back only through the
 * callbacks.
 */
namespace TalreRia
{
	// Class to handle Notification Service requests
	public class NotificationService : PlatformService
	{
		private const string subscriberDetailsEndpoint = "notification/subscriber_details";
		private const string gameChatEndpoint          = "notification/publish_game_chat";
		private const string privateGameChatEndpoint   = "notification/publish_private_chat";
		private const string chatEndpoint              = "notification/publish_chat";

		public NotificationService() {
		}

		public void GetSubscriberDetails(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
			// No key/value pairs are sent here, and false is passed where each publish call passes
			// true.
			NetMsg.Send(NotificationService.subscriberDetailsEndpoint, false, success, error);
		}

		public void PublishGameChat(string channel, string message, int severity, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
			// Severity goes out as its decimal string, so a severity of 2 is sent as "2".
			NetMsg.Send(NotificationService.gameChatEndpoint, true, success, error,
				"channel",  channel,
				"message",  message,
				"severity", severity.ToString()
			);
		}

		public void PublishPrivateChat(string channel, string message, int severity, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
			// The channel argument is sent under the destinationDbid key rather than channel.
			NetMsg.Send(NotificationService.privateGameChatEndpoint, true, success, error,
				"destinationDbid",  channel,
				"message",          message,
				"severity",         severity.ToString()
			);
		}

		public void PublishChat(string channel, string chatType, string message, int severity, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
			NetMsg.Send(NotificationService.chatEndpoint, true, success, error,
				"channel",   channel,
				"message",   message,
				"chatType",  chatType,
				"severity",  severity.ToString()
			);
		}
	}
}
