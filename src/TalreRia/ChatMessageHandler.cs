/*
 * Turns each live PubNub message that carries a chat type into a ChatMsg and files it in
 * ChatManager. The queue name is the channel, or for private chat the other participant's dbid,
 * and a new conversation is registered first. The message is queued as new, then chat-received
 * listeners are told.
 */
namespace TalreRia {
  using UnityEngine;

  public class ChatMessageHandler : IMessageHandler<PubnubMessage> {
    public bool ChannelHistoryIsRequired() {
      return true;
    }
    /// <summary>
    /// Messages without a chat type are left to other handlers.
    /// </summary>
    public bool ShouldHandleMessage(PubnubMessage message) {
      return message.chatType != null;
    }

    public void OnMessageReceived(MonoBehaviour owner, PubnubMessage message) {
      string queueName = message.channel;
      ChatMsg msg = new ChatMsg(message.pubnubTime, message.parsedJson);
      if (string.Equals(msg.chatType, ChatManager.ChatTypePrivate)) {
        if (Account.Instance.dbid == msg.sourceDbid) {
          queueName = msg.destinationDbid.ToString();
        } else {
          queueName = msg.sourceDbid.ToString();
        }

        if (!ChatManager.instance.PrivateChannels.ContainsKey(queueName)) {
          ChatManager.instance.PrivateChannels.Add(queueName, new ChatInfo(msg.DisplayName(),queueName,msg.chatType, false));
        }
      }

      ChatManager.instance.QueueNewChatMessage(queueName, msg);
      ChatManager.instance.DoChatReceivedDelegate(queueName, msg.chatType);
    }
  }
}
