using UnityEngine;
using UnityEngine.UI;
using TalreRia;
using TMPro;

public class ChatContentTextItemPrefab : MonoBehaviour {
    public TextMeshProUGUI chatContentText;
    public TextMeshProUGUI chatPlayerName;
    public WebSprite chatPlayerAvatar;
    public Button button;
    public TextMeshProUGUI timeRecievedTxt;
    private int _playerID;
    public void Set(ChatMsg chatMessage, ChatPanel.ChatMember member)
    {
        if (member == null || member.displayName == null)
        {
            chatPlayerName.text = chatMessage.sourceName;
        }
        else
        {
            chatPlayerName.text = member.displayName;
        }
        chatContentText.text = chatMessage.message;
        if (member != null && member.avatar != null)
        {
            chatPlayerAvatar.ImageRef = member.avatar;
        }
        // member is dereferenced here without the null check used above, so a null member throws
        // at this line.
        _playerID = member.player_id;
        if (chatMessage.timeReceived > 0)
        {
            timeRecievedTxt.gameObject.SetActive(true);
            timeRecievedTxt.text = string.Format("{0}", chatMessage.TimeReceivedStr());
        }
        else
        {
            timeRecievedTxt.gameObject.SetActive(false);
        }
        // Listeners accumulate if Set is called more than once on the same item.
        button.onClick.AddListener(InspectPlayer);
    }
    private void InspectPlayer()
    {
        // -1 marks a message with no player to inspect.
        if(_playerID != -1)
        {
            LoginMessages.PlayerInspect(_playerID, (NetMsg.Response success) => 
            {
                PlayerPublic p = new PlayerPublic();
                success.DeserializeInto("player", p);
            }, 
            (NetMsg.Response error) => 
            {
                Debug.Log("Error: " + error.rawRequest.text);
            });
        }
    }
}
