/*
 * Fills a plain text message view with the subject and the string form of the body; a null message
 * leaves both texts unchanged.
 */
using UnityEngine;
using TMPro;

public class SimpleMailPrefab : MonoBehaviour, VirtualList.IViewFor<Mailbox.MessageDetails>
{
    public TextMeshProUGUI subjectTxt;
    public TextMeshProUGUI bodyTxt;

    // ───────── IViewFor ─────────
    public void Set(Mailbox.MessageDetails details)
    {
        if (details != null)
        {
            subjectTxt.text = details.subject;
            bodyTxt.text    = details.body.ToString();
        }
    }
}
