// This class handles all chat activity for the App: Receiving, sending, grouping and returning messages

namespace TalreRia {
  using System;
  using System.Collections.Generic;
  using System.Text;
  using UnityEngine;

  /// <summary>
  /// Singleton that files chat messages by queue name. A queue name is the channel for public chat
  /// and the other player's dbid as a string for private chat. Each queue name can have a new queue
  /// of unread messages and an old queue that archives them. Messages move from new to old on
  /// overflow or when read through GetNewChats. Listeners are kept both as multicast delegates and
  /// in lists, so the lists can be walked to unhook every registered listener.
  /// </summary>
  public class ChatManager : SingletonMonoBehaviour<ChatManager,CreateOnRequest> {
    /// <summary>
    /// Caps per queue name. When a queue is full, its oldest message is dropped (old queue) or
    /// moved into the old queue (new queue) before the next one is added.
    /// </summary>
    private const int MaxOldChatMessages  = 100;
    private const int MaxNewChatMessages  =  50;
    public  const string ChatTypeGame     = "DBENGINE.GAME";
    public  const string ChatTypePrivate  = "DBENGINE.PRIVATE";

    /// <summary>
    /// Name of the game chat channel, taken from the last game-type entry passed to ChatUpdate. It
    /// is null until then, which makes SubscribeToGameChat and UnsubscribeFromGameChat do nothing.
    /// </summary>
    private string gameChatChannel;
    public  Dictionary<string,ChatInfo> PrivateChannels {get {return privateChannels;}}

    private List<ChatChannel> chatChannels = new List<ChatChannel>();
    private Dictionary<string,ChatQueue<ChatMsg>> oldChatQueues = new Dictionary<string,ChatQueue<ChatMsg>>();
    private Dictionary<string,ChatQueue<ChatMsg>> newChatQueues = new Dictionary<string,ChatQueue<ChatMsg>>();
    /// <summary>
    /// Private conversations, keyed by the partner's dbid as a string. This is the same key used
    /// for their message queues.
    /// </summary>
    private Dictionary<string,ChatInfo> privateChannels = new Dictionary<string, ChatInfo>();

    public delegate void ChatCountChanged();
    private ChatCountChanged chatCountChangedDelegate;
    /// <summary>
    /// Mirrors what was added to chatCountChangedDelegate. Adding a listener twice adds it twice to
    /// both, and each Remove call takes one copy off each.
    /// </summary>
    private List<ChatCountChanged> chatCountChangedListeners = new List<ChatCountChanged>();

    public delegate void ChatReceivedDelegate(MonoBehaviour owner, string channel, string chatType);
    private ChatReceivedDelegate chatReceivedDelegate;
    private List<ChatReceivedDelegate> chatReceivedListeners = new List<ChatReceivedDelegate>();

    /// <summary>
    /// True only when the game channel is known, the subscription manager exists and it reports the
    /// channel as active. exists is checked before instance is read.
    /// </summary>
    private bool gameChatChannelIsSubscribed {
      get {
        return (gameChatChannel != null) && SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.exists && SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.HasActiveChannel(gameChatChannel);
      }
    }

    private NotificationService notificationService;

    public void AddChatCountChangedListener(ChatCountChanged listener) {
      chatCountChangedListeners.Add(listener);
      chatCountChangedDelegate += listener;
    }

    public void RemoveChatCountChangedListener(ChatCountChanged listener) {
      chatCountChangedListeners.Remove(listener);
      chatCountChangedDelegate -= listener;
    }

    private void RemoveAllChatCountChangedListeners() {
      for (int i = 0; i < chatCountChangedListeners.Count; ++i) {
        chatCountChangedDelegate -= chatCountChangedListeners[i];
      }
      chatCountChangedListeners.Clear();
    }

    public void AddChatReceivedListener(ChatReceivedDelegate listener) {
      chatReceivedListeners.Add(listener);
      chatReceivedDelegate += listener;
    }

    public void RemoveChatReceivedListener(ChatReceivedDelegate listener) {
      chatReceivedListeners.Remove(listener);
      chatReceivedDelegate -= listener;
    }

    private void RemoveAllChatReceivedListeners() {
      for (int i = 0; i < chatReceivedListeners.Count; ++i) {
        chatReceivedDelegate -= chatReceivedListeners[i];
      }
      chatReceivedListeners.Clear();
    }

    /// <summary>
    /// Hooks the subscription manager's history, presence-disconnect and disconnect events before
    /// the base singleton setup runs.
    /// </summary>
    public override void Awake() {
      SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.AddHistoryReceivedListener(ProcessHistoryReceived);
      SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.AddPresenceDisconnectListener(ProcessPresenceDisconnect);
      SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.AddDisconnectListener(ProcessDisconnect);
      base.Awake();
    }

    // Use this for initialization
    private void Start() {
      notificationService = new NotificationService();

    }

    private void OnDisable() {
      // Disabling only drops chat-count listeners; chat-received listeners stay registered.
      Reset();
    }

    private void Reset() {
      RemoveAllChatCountChangedListeners();
    }

    /// <summary>
    /// Called by ChatMessageHandler after a message is queued, passing this manager as the owner.
    /// </summary>
    public void DoChatReceivedDelegate(string channel, string chatType) {
      if (chatReceivedDelegate != null) {
        chatReceivedDelegate(this, channel, chatType);
      }
    }

    /// <summary>
    /// History messages bypass the new queue. Public ones go straight into the channel's old queue,
    /// so they never raise the new-chat count. Private ones are not queued here at all: the first
    /// one seen for a partner registers the conversation and requests that pair's private history.
    /// </summary>
    public void ProcessHistoryReceived(string channel, ChannelHistory history) {
      for (int i = 0; i < history.chatList.Count; ++i) {
        ChatMsg chatMsg = history.chatList[i];
        string queueName = channel;
        if (string.Equals(chatMsg.chatType, ChatTypePrivate)) {
          if (Account.Instance.dbid == chatMsg.sourceDbid) {
            queueName = chatMsg.destinationDbid.ToString();
          } else {
            queueName = chatMsg.sourceDbid.ToString();
          }

          if (!privateChannels.ContainsKey(queueName)) {
            privateChannels.Add(queueName, new ChatInfo(chatMsg.DisplayName(),queueName,chatMsg.chatType, false));
            string privateChannel;
            var partnerDbid = (Account.Instance.dbid == chatMsg.sourceDbid) ? chatMsg.destinationDbid : chatMsg.sourceDbid;
            // The larger dbid comes first so both players name the same channel. With own dbid 5
            // and partner 12, or own 12 and partner 5, the name is playerHist.12.5.
            if (partnerDbid > Account.Instance.dbid) {
              privateChannel = "playerHist." + partnerDbid.ToString() + "." + Account.Instance.dbid.ToString();
            } else {
              privateChannel = "playerHist." + Account.Instance.dbid.ToString() + "." + partnerDbid.ToString();
            }
            SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.EnqueueOperation(new PubNubOp(PubNubOp.PNO.OpPrivateHistory,privateChannel));
          }
        } else {
          QueueOldChatMessage(queueName, chatMsg);
        }
      }
    }

    /// <summary>
    /// Drops the channel list only when its single entry is the game channel and that channel is no
    /// longer subscribed. A list of any other shape is kept.
    /// </summary>
    public void ProcessPresenceDisconnect(MonoBehaviour owner, string channel, string statusMessage) {
      if ((chatChannels.Count == 1) && !gameChatChannelIsSubscribed && (chatChannels[0].chatType == ChatTypeGame)) {
        chatChannels.Clear();
      }
    }

    public void ProcessDisconnect(MonoBehaviour owner, string channel, string statusMessage) {
      // Remove the chat queues for this game
      if (oldChatQueues.ContainsKey(channel)) {
        ChatQueue<ChatMsg> oldChat = oldChatQueues[channel];
        oldChat.Clear();
        oldChatQueues.Remove(channel);
      }

      if (newChatQueues.ContainsKey(channel)) {
        ChatQueue<ChatMsg> newChat = newChatQueues[channel];
        newChat.Clear();
        newChatQueues.Remove(channel);
      }

      if ((chatChannels.Count == 1) && !gameChatChannelIsSubscribed && (chatChannels[0].chatType == ChatTypeGame)) {
        chatChannels.Clear();
      }
    }

    /// <summary>
    /// Bounded FIFO: at 100 messages the oldest is dequeued first, so the count stays at 100 after
    /// the add.
    /// </summary>
    public void QueueOldChatMessage(string channel, ChatMsg msg) {
      if (!oldChatQueues.ContainsKey(channel)) {
        oldChatQueues.Add(channel, new ChatQueue<ChatMsg>());
      }
      ChatQueue<ChatMsg> queue = oldChatQueues[channel];

      if (queue.Count >= MaxOldChatMessages) {
        queue.Dequeue();
      }
      queue.Enqueue(msg);
    }

    /// <summary>
    /// Accepts a live message only if it is not older than, and not Equals to, the most recently
    /// queued message for this queue name. That message comes from the new queue, or from the old
    /// queue if the new one is empty. Example: with a last timeSent of 1000, an incoming 990 is
    /// dropped and 1005 is queued. Count listeners fire only for accepted messages.
    /// </summary>
    public void QueueNewChatMessage(string channel, ChatMsg msg) {
      if (!newChatQueues.ContainsKey(channel)) {
        newChatQueues.Add(channel, new ChatQueue<ChatMsg>());
      }
      ChatQueue<ChatMsg> queue = newChatQueues[channel];

      ChatMsg oldestMsg = null;
      if (queue.Count > 0) {
        // Last is the most recently enqueued item, not the front of the queue; Dequeue and Clear
        // do not reset it.
        oldestMsg = queue.Last;
      } else if (oldChatQueues.ContainsKey(channel)) {
        ChatQueue<ChatMsg> archive = oldChatQueues[channel];
        if (archive.Count > 0) {
          oldestMsg = archive.Last;
        }
      }
      if (oldestMsg != null) {
        if (msg.Older(oldestMsg)) {
          return;
        } else if (msg.Equals(oldestMsg)) {
          return;
        }
      }

      // A full new queue pushes its oldest message into the old queue rather than losing it, so
      // the 51st unread message moves the first one to the archive.
      if (queue.Count >= MaxNewChatMessages) {
        ChatMsg oldChatMessage = queue.Dequeue();
        QueueOldChatMessage(channel, oldChatMessage);
      }
      queue.Enqueue(msg);

      if (chatCountChangedDelegate != null) {
        chatCountChangedDelegate();
      }
    }

    /// <summary>
    /// Reconciles the stored channel list with the server's current one. Non-private channels that
    /// disappeared are gathered into one comma-separated unsubscribe list, and presence channels
    /// are also listed separately. New channels that are neither game nor private get a
    /// subscribe-with-history op. The game channel is only remembered, not subscribed, and private
    /// channels are never subscribed or unsubscribed here.
    /// </summary>
    public void ChatUpdate(List<ChatChannel> currentChatChannels) {
      StringBuilder unsubList = new StringBuilder();
      StringBuilder unsubListPresence = new StringBuilder();
      List<ChatChannel> newChatChannels = new List<ChatChannel>();
      List<PubNubOp> ops = new List<PubNubOp>();

      // Find all chat channels we need to unsub from
      for (int i = 0; i < chatChannels.Count; ++i) {
        ChatChannel existingChat = chatChannels[i];
        if (string.Compare(existingChat.chatType,ChatManager.ChatTypePrivate) != 0) {
          // Matched by channel name only, so a changed chatType or presence flag on the same name
          // does not trigger an unsubscribe or a new subscribe.
          if (currentChatChannels.Find(chatItem => {return string.Compare(chatItem.channel,existingChat.channel) == 0;}) == null) {
            if (unsubList.Length > 0) {
              unsubList.Append("," + existingChat.channel);
            } else {
              unsubList.Append(existingChat.channel);
            }
            if (existingChat.presence) {
              if (unsubListPresence.Length > 0) {
                unsubListPresence.Append("," + existingChat.channel);
              } else {
                unsubListPresence.Append(existingChat.channel);
              }
            }
          }
        }
      }

      // Find all chat channels we are new to
      for (int i = 0; i < currentChatChannels.Count; ++i) {
        ChatChannel newChat = currentChatChannels[i];
        if (string.Equals(newChat.chatType,ChatTypeGame)) {
          gameChatChannel = newChat.channel;
        } else if (!string.Equals(newChat.chatType,ChatTypePrivate) && chatChannels.Find(item => {return string.Equals(item.channel,newChat.channel);}) == null) {
          if (newChat.presence) {
            // With presence on, the channel name is also passed as the op's second channel
            // argument.
            ops.Add(new PubNubOp(PubNubOp.PNO.OpSubscribeWithHistory,newChat.channel,newChat.channel));
          } else {
            ops.Add(new PubNubOp(PubNubOp.PNO.OpSubscribeWithHistory,newChat.channel));
          }
        }
        // Every current entry is copied into the new list, including game and private ones, and
        // the new list replaces chatChannels wholesale.
        newChatChannels.Add(new ChatChannel(newChat.channel,newChat.chatType,newChat.presence));
      }

      chatChannels.Clear();
      chatChannels = newChatChannels;

      // Build sub and unsub operations
      if (unsubList.Length > 0) {
        // Added after all subscribes, so this is the last op and receives the flag below.
        ops.Add(new PubNubOp(PubNubOp.PNO.OpUnsubscribe, unsubList.ToString(), unsubListPresence.ToString()));
      }

      // Do the operations
      for (int i = 0; i < ops.Count; ++i) {
        PubNubOp op = ops[i];
        if (op.operation == PubNubOp.PNO.OpSubscribeWithHistory) {
          // A ChatMessageHandler is attached before the subscribe is enqueued, one per new
          // channel.
          SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.AddMessageHandlerForChannel(op.channel,new ChatMessageHandler());
        }
        // Only the last op is enqueued with the extra true argument; every earlier one uses the
        // default.
        if ((i != (ops.Count - 1))) {
          SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.EnqueueOperation(op);
        } else {
          SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.EnqueueOperation(op,true);
        }
      }
    }

    public int NewChatsCount(string channel) {
      int count = 0;
      if (newChatQueues.ContainsKey(channel)) {
        ChatQueue<ChatMsg> chatMsgs = newChatQueues[channel];
        count = chatMsgs.Count;
      }
      return count;
    }

    /// <summary>
    /// With excludeUniversal, each whole queue is counted or skipped based only on the type of its
    /// front message. Example: queues of 3 game and 2 private messages give 2, or 5 with
    /// excludeUniversal false.
    /// </summary>
    public int NewChatsTotalCount(bool excludeUniversal = true) {
      int count = 0;
      foreach(KeyValuePair<string, ChatQueue<ChatMsg>> keyValuePair in newChatQueues) {
        int msgCount = keyValuePair.Value.Count;
        if (msgCount > 0) {
          if (excludeUniversal) {
            ChatMsg  msg = keyValuePair.Value.Peek();
            if (string.Compare(msg.chatType,ChatTypeGame) != 0) {
              count += msgCount;
            }
          } else {
            count += msgCount;
          }
        }
      }
      return count;
    }

    public ChatMsg[] GetAllChats(string channel) {
      // Called for its side effect of moving unread messages into the archive. The returned
      // old-queue copy therefore holds them too, and the channel's new count drops to zero.
      GetNewChats(channel);
      return GetOldChats(channel);
    }

    /// <summary>
    /// Returns the unread messages oldest first and marks them read by draining them into the old
    /// queue under its 100 cap. Example: with 98 archived and 5 new, the archive ends at 100 and
    /// its 3 oldest messages are dropped. Count listeners fire on every call, even when nothing
    /// moved.
    /// </summary>
    public ChatMsg[] GetNewChats(string channel) {
      ChatMsg[] newChatMsgs;
      if (newChatQueues.ContainsKey(channel)) {
        ChatQueue<ChatMsg> chatMsgs = newChatQueues[channel];
        newChatMsgs = new ChatMsg[chatMsgs.Count];
        if (chatMsgs.Count > 0) {
          chatMsgs.CopyTo(newChatMsgs,0);

          if (!oldChatQueues.ContainsKey(channel)) {
            oldChatQueues.Add(channel, new ChatQueue<ChatMsg>());
          }
          ChatQueue<ChatMsg> oldChatMsgs = oldChatQueues[channel];
          while (chatMsgs.Count > 0) {
            if (oldChatMsgs.Count >= MaxOldChatMessages) {
              oldChatMsgs.Dequeue();
            }

            ChatMsg msg = chatMsgs.Dequeue();
            oldChatMsgs.Enqueue(msg);
          }
        }
      } else {
        // An unknown channel yields an empty array, never null.
        newChatMsgs = new ChatMsg[0];
      }

      if (chatCountChangedDelegate != null) {
        chatCountChangedDelegate();
      }

      return newChatMsgs;
    }

    /// <summary>
    /// Returns a copy; the archive itself is left unchanged.
    /// </summary>
    private ChatMsg[] GetOldChats(string channel) {
      ChatMsg[] oldChatMsgs;
      if (oldChatQueues.ContainsKey(channel)) {
        ChatQueue<ChatMsg> chatMsgs = oldChatQueues[channel];
        oldChatMsgs = new ChatMsg[chatMsgs.Count];
        if (chatMsgs.Count > 0) {
          chatMsgs.CopyTo(oldChatMsgs,0);
        }
      } else {
        oldChatMsgs = new ChatMsg[0];
      }
      return oldChatMsgs;
    }

    // Append private channels to the info list
    public void AppendPrivateChatList(List<ChatInfo> infoList) {
      foreach (KeyValuePair<string, ChatInfo> keyValuePair in privateChannels) {
        // Adds a new ChatInfo built from each stored one, not the stored object itself.
        infoList.Add(new ChatInfo(keyValuePair.Value));
      }
    }

    /// <summary>
    /// Success is ignored and failure is only logged.
    /// </summary>
    public void SendChat(string channel, string chatType, string message, int severity = 0) {
      PublishChat(channel, chatType, message, severity,
        delegate(NetMsg.Response response) {
          // Successful publish
        },
        delegate(NetMsg.Response response ) {
          Debug.LogError("ERROR - Unable to Send Chat");
        }
      );
    }

    /// <summary>
    /// Game and private types use dedicated publish calls; any other type is passed through with
    /// its chatType.
    /// </summary>
    private void PublishChat(string channel, string chatType, string message, int severity, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
      if (string.Compare(chatType,ChatTypeGame) == 0) {
        notificationService.PublishGameChat(channel, message, severity, success, error);
      } else if (string.Compare(chatType, ChatTypePrivate) == 0) {
        notificationService.PublishPrivateChat(channel, message, severity, success, error);
      } else {
        notificationService.PublishChat(channel, chatType, message, severity, success, error);
      }
    }

    /// <summary>
    /// Keyed by the recipient's dbid string, the same key incoming private messages use, so an
    /// existing conversation is returned instead of a duplicate. The name is only used when
    /// creating the entry.
    /// </summary>
    public ChatInfo InitiatePrivateChat(long recipientDbid, string recipientName) {
      ChatInfo chatInfo;

      string privateChannel = recipientDbid.ToString();
      if (!privateChannels.ContainsKey(privateChannel)) {
        chatInfo = new ChatInfo(recipientName,privateChannel,ChatTypePrivate,false);
        privateChannels.Add(privateChannel, chatInfo);
      } else {
        chatInfo = privateChannels[privateChannel];
      }
      return chatInfo;
    }

    /// <summary>
    /// Removes only the conversation entry; any messages queued under that key remain.
    /// </summary>
    public void RemovePrivateChat(long recipientDbid) {
      string privateChannel = recipientDbid.ToString();
      if (privateChannels.ContainsKey(privateChannel)) {
        privateChannels.Remove(privateChannel);
      }
    }

    public void RemovePrivateChat(string chatChannel) {
      if (privateChannels.ContainsKey(chatChannel)) {
        privateChannels.Remove(chatChannel);
      }
    }

    public bool IsGameChat(string type) {
      return type == ChatTypeGame;
    }

    /// <summary>
    /// Does nothing until ChatUpdate has seen a game channel, or while that channel is already
    /// active. Otherwise it attaches a handler and enqueues a subscribe with the true flag.
    /// </summary>
    public void SubscribeToGameChat() {
      if ((gameChatChannel != null) && !gameChatChannelIsSubscribed) {
        SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.AddMessageHandlerForChannel(gameChatChannel, new ChatMessageHandler());
        SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.EnqueueOperation(new PubNubOp(PubNubOp.PNO.OpSubscribeWithHistory,gameChatChannel),true);
      }
    }

    /// <summary>
    /// Removes the channel's handlers and enqueues an unsubscribe, only while subscribed.
    /// </summary>
    public void UnsubscribeFromGameChat() {
      if ((gameChatChannel != null) && gameChatChannelIsSubscribed) {
        SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.RemoveMessageHandlersForChannel(gameChatChannel);
        SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.EnqueueOperation(new PubNubOp(PubNubOp.PNO.OpUnsubscribe, gameChatChannel),true);
      }
    }
  }

  /// <summary>
  /// Queue that remembers its most recently enqueued item in Last.
  /// </summary>
  public class ChatQueue<T> : Queue<T> {
        //The newest item in the queue.
    public T Last { get; private set; }
    //Loosely overriden (hides original) Enqueue method, to record the last added item
    public new void Enqueue(T item) {
      // Enqueue hides the base method rather than overriding it, so Last updates only when called
      // through a ChatQueue-typed reference. The fields in ChatManager are typed that way.
      Last = item;
      base.Enqueue(item);
    }
  }
}
