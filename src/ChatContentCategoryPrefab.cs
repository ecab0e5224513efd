using UnityEngine;
using UnityEngine.UI;
using TalreRia;
using TMPro;

public class ChatContentCategoryPrefab : MonoBehaviour
{
    public TextMeshProUGUI chatCategoryTitle;
    public Button categoryButton;
    public string chatChannel;
    public string chatType;
    public NotificationIcon categoryNotification;
    public CanvasGroup selectedGroup;
    public long privateChatDBID;
    public Button removeChatBtn;
    public CanvasGroup removeChatGroup;
    public void Cleanup()
    {
        // Must be called before the item is destroyed, otherwise ChatManager keeps a listener
        // pointing at it.
        ChatManager.instance.RemoveChatReceivedListener(UpdateChatCount);
    }
    private void RemoveChat()
    {
        ChatManager.instance.RemovePrivateChat(privateChatDBID);
    }
    public void ToggleRemoveChat()
    {
        // Alpha 0 is the hidden state; the remove listener is attached only while the remove
        // button is visible, so repeated toggles do not stack listeners.
        if(removeChatGroup.alpha == 0f)
        {
            removeChatGroup.SetVisible(true);
            removeChatBtn.onClick.AddListener(RemoveChat);
        }
        else
        {
            removeChatGroup.SetVisible(false);
            removeChatBtn.onClick.RemoveAllListeners();
        }
    }
    public void SetSelected(bool isSelected = false)
    {
        selectedGroup.SetVisible(isSelected);
    }
    private void UpdateChatCount(MonoBehaviour owner, string channel, string chatType)
    {
        // Uses the stored chatChannel, not the channel argument, so every chat received refreshes
        // this item's count from ChatManager.
        categoryNotification.SetCount(ChatManager.instance.NewChatsCount(chatChannel));
    }
    public void Set(ChatInfo chatInfo)
    {
        chatChannel = chatInfo.channel;
        chatType = chatInfo.chatType;
        // Every chat type except the game-wide chat registers for updates, so the global category
        // never refreshes its unread count after Set.
        if(chatType == "DBENGINE.GAME")
        {
            chatCategoryTitle.text = LanguageManager.instance.GetValue("GlobalChatName");
        }
        else if(chatType == "GUILD.OFFICER")
        {
            ChatManager.instance.AddChatReceivedListener(UpdateChatCount);
            chatCategoryTitle.text = string.Format(LanguageManager.instance.GetValue("GuildLeaderChat"), chatInfo.chatName);
        }
        else if(chatType == "GUILD.GENERAL")
        {
            ChatManager.instance.AddChatReceivedListener(UpdateChatCount);
            chatCategoryTitle.text = string.Format(LanguageManager.instance.GetValue("GuildGeneralChat"), chatInfo.chatName);
        }
        else if(chatType == "SQUAD.OFFICER")
        {
            ChatManager.instance.AddChatReceivedListener(UpdateChatCount);
            chatCategoryTitle.text = string.Format(LanguageManager.instance.GetValue("SquadLeaderChat"), chatInfo.chatName);
        }
        else if(chatType == "SQUAD.GENERAL")
        {
            ChatManager.instance.AddChatReceivedListener(UpdateChatCount);
            chatCategoryTitle.text = string.Format(LanguageManager.instance.GetValue("SquadGeneralChat"), chatInfo.chatName);
        }
        else
        {
            ChatManager.instance.AddChatReceivedListener(UpdateChatCount);
            chatCategoryTitle.text = chatInfo.chatName;
        }
        // Sets the initial count right away, since the listener only fires on later messages.
        categoryNotification.SetCount(ChatManager.instance.NewChatsCount(chatChannel));
    }
}
