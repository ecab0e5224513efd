// Functions for the notification chat endpoints
using TalreRia;

//
// Classes that define functions used to make the endpoint calls
//
internal static class NotificationChatMessages {
  public static void SubscriberDetails(NetMsg.CallbackDelegate success,NetMsg.CallbackDelegate error) {
    NetMsg.Send("notification/subscriber_details", false, success, error);
  }

  /// <summary>
  /// SendAndGetLast is used here, and both the result and any error are ignored.
  /// </summary>
  public static void RefreshChatInfo() {
    NetMsg.SendAndGetLast("notification/refresh_chat", false,
      delegate (NetMsg.Response response) {
        // Do nothing
      },
      delegate (NetMsg.Response response) {
        // Do nothing
      }
    );
  }
}
