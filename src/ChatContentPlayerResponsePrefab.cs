using UnityEngine;
using TMPro;

using TalreRia;

public class ChatContentPlayerResponsePrefab : MonoBehaviour
{
	public TextMeshProUGUI playerResponse;
    public TextMeshProUGUI timeRecievedTxt;

    public void Set(ChatMsg chatMessage)
	{
		playerResponse.text = chatMessage.message;
        // A timeReceived of 0 or less means no time is known, so the label is hidden.
        if(chatMessage.timeReceived > 0)
        {
            timeRecievedTxt.gameObject.SetActive(true);
            timeRecievedTxt.text = string.Format("{0}", chatMessage.TimeReceivedStr());
        }
        else
        {
            timeRecievedTxt.gameObject.SetActive(false);
        }
    }
}
