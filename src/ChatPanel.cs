using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TalreRia;
using MiniJSON;

public class ChatPanel : UIPanel {

	public class ChatMember : JsonSerializable.ISerializable
	{
		public int player_id;
		public string displayName;
		public ImageRef avatar;
	
		public void Serialize( JsonSerializable.IStreamSerializer s )
		{
			s.Serialize("id", ref player_id);
			s.Serialize("display_name", ref displayName);
			s.Serialize("avatar", ref avatar); 
		}
	}

    public CanvasGroup chatCategoryView;
    public CanvasGroup chatMessageView;
    public Button closeButton;
    public Button chatSendButton;
    public ChatContentCategoryPrefab contentCategoryItem;
    public ChatContentPlayerResponsePrefab playerResponseItem;
    public ChatContentTextItemPrefab incomingTextItem;
    public RectTransform categoryRoot;
    public RectTransform messageRoot;
    public string currentCategory;
    public string currentChatType;
    public InputField chatMessageInput;
    public LoadingServerPrefab loadingPrefab;
    
    public override UIConfig.LayerNames Layer
	{
		get { return UIConfig.LayerNames.Popup; }
	}
	public void OnChatUpdate(MonoBehaviour owner, string channel, string chatType)
	{
        if (currentCategory == channel)
        {
            // Appends only the new messages for the open channel; other channels are left to their
            // own category counters.
            ViewChatContents(channel, "unread");
        }
	}
    public void ViewChatContents(string channel, string messageStatus)
    {
        //first turn off all notifications
        for (int i = 0; i < categoryRoot.childCount; i++)
        {
            // Clears the badge of the currently open category, since its messages are being shown.
            ChatContentCategoryPrefab ccp = categoryRoot.GetChild(i).GetComponentInChildren<ChatContentCategoryPrefab>();
            if(ccp.chatChannel == currentCategory)
            {
                ccp.categoryNotification.SetCount(0);
            }
        }
        ChatMsg[] chats;
        //if reading all those old messages
        if (messageStatus == "read")
        {
            chats = GameNotificationChat.Chat.GetAllChats(channel);
            // Full history replaces what is shown; the unread path appends without clearing.
            messageRoot.ClearChildren();
        }
        else
        {
            //just viewing unread messages
            chats = GameNotificationChat.Chat.GetNewChats(channel);
        }

        for (int i = 0; i < chats.Length; i++)
        {
            //there should always be a "member" json. This is where the sender's info comes from
            if (chats[i].messageParams != null && chats[i].messageParams.Length > 0)
            {
                ChatMember chatMember = new ChatMember();
				IDictionary<string,object> dict = MiniJSON.Json.Deserialize(chats[i].messageParams[0]) as IDictionary<string,object>;
                if (dict != null) JsonSerializable.Deserialize(chatMember, dict, JsonSerializable.ListMode.kMerge);

                //populate message object
                if (chats[i].sourceDbid == Account.Instance.dbid)
                {
                    ChatContentPlayerResponsePrefab playerResponse = Instantiate<ChatContentPlayerResponsePrefab>(playerResponseItem);
                    playerResponse.Set(chats[i]);
                    playerResponse.transform.SetParent(messageRoot);
                    // Reset is applied after SetParent so the item takes the parent's layout
                    // rather than the world position it was instantiated at.
                    playerResponse.transform.Reset();
                }
                else
                {
                    ChatContentTextItemPrefab textPrefab = Instantiate<ChatContentTextItemPrefab>(incomingTextItem);
                    textPrefab.Set(chats[i], chatMember);
                    textPrefab.transform.SetParent(messageRoot);
                    textPrefab.transform.Reset();
                }
            }
            else
            {
                Debug.LogError("ChatMsg: ERROR with chat message. No member information provided!");
            }
        }

    }
    public void ShowChat(ChatInfo info)
    {
        currentCategory = info.channel;
        currentChatType = info.chatType;
        ViewChatContents(info.channel, "read");
    }
   	private void PopulateCategories()
	{
        categoryRoot.ClearChildren();
        List<ChatInfo> chats = GameNotificationChat.Chat.GetChatList();
        for (int i = 0; i < chats.Count; i++)
        {
            ChatContentCategoryPrefab catPrefab = Instantiate<ChatContentCategoryPrefab>(contentCategoryItem);
            catPrefab.Set(chats[i]);
            catPrefab.transform.SetParent(categoryRoot);
            catPrefab.transform.Reset();
            catPrefab.categoryButton.onClick.AddListener(() =>
            {
                SetMessageView(catPrefab);
            });
            //this is the first one. Always there
            if (ChatManager.instance.IsGameChat(catPrefab.chatType))
            {
                SetMessageView(catPrefab);
            }
        }
        chats.Clear();
	}
    private void SetMessageView(ChatContentCategoryPrefab categoryItem)
    {
        for (int i = 0; i < categoryRoot.childCount; i++)
        {
            ChatContentCategoryPrefab child = categoryRoot.GetChild(i).GetComponentInChildren<ChatContentCategoryPrefab>();
            child.SetSelected(child == categoryItem);
        }
        messageRoot.ClearChildren();
        currentCategory = categoryItem.chatChannel;
        currentChatType = categoryItem.chatType;
        ViewChatContents(categoryItem.chatChannel, "read");
    }
    private void SendChatMessage(string inputMessage)
    {
        // An empty message is ignored, so ending an edit with empty input sends nothing.
        if (inputMessage != string.Empty)
        {
            string myMessage = inputMessage;
            string chatChannel = currentCategory;
            string curChatType = currentChatType;
            GameNotificationChat.Chat.SendChat(chatChannel, curChatType, myMessage, 0);
            // Clearing the text after sending keeps onEndEdit from resending the same message.
            chatMessageInput.text = string.Empty;
        }
    }
    private void HistoryCompleted(string result)
    {
        // The game chat history finishing is ignored; the categories are built only once another
        // channel's history completes, and the loading animation stops only then.
        if(result != "DBENGINE.GAME")
        {
            PopulateCategories();
            ChatManager.instance.AddChatReceivedListener(OnChatUpdate);
            loadingPrefab.Stop();
            loadingPrefab.gameObject.SetActive(false);
        }
    }

	protected override void OnEnter()
	{
        base.OnEnter();
        PubnubSubscriptionManager.instance.AddHistoryCompleteListener(HistoryCompleted);
        ChatManager.instance.SubscribeToGameChat();
        loadingPrefab.gameObject.SetActive(true);
        loadingPrefab.Play();
        currentCategory = string.Empty;
        currentChatType = string.Empty;
        InputField.SubmitEvent submit = new InputField.SubmitEvent();
        submit.AddListener(SendChatMessage);
        // onEndEdit is replaced rather than added to, so re-entering the panel does not duplicate
        // submit handlers.
        chatMessageInput.onEndEdit = submit;
        chatSendButton.onClick.AddListener(() => 
        {
            SendChatMessage(chatMessageInput.text);
        });
        closeButton.onClick.AddListener(Close);
	}
	protected override void OnExit()
	{
        PubnubSubscriptionManager.instance.RemoveHistoryCompleteListener(HistoryCompleted);
        // Category items are cleaned up before being destroyed so their ChatManager listeners are
        // removed.
        for (int i = 0; i < categoryRoot.childCount; i++)
        {
            ChatContentCategoryPrefab catPrefab = categoryRoot.GetChild(i).GetComponentInChildren<ChatContentCategoryPrefab>();
            catPrefab.Cleanup();
        }
        ChatManager.instance.UnsubscribeFromGameChat();
        //cleaning up all event listeners
        ChatManager.instance.RemoveChatReceivedListener(OnChatUpdate);

        // Both buttons are cleared here because OnEnter adds their listeners again on every entry.
        chatSendButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();

        //clean up old stuff
        categoryRoot.ClearChildren();
        messageRoot.ClearChildren();
        
        base.OnExit();
    }
}
