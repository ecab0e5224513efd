/*
 * One row in a category's message list. It shows the message header and body icon, a two-line
 * local date and time stamp, and fades read messages to 40% alpha. Clicking opens DetailsMailPanel
 * with a callback that returns to the mail overview when the last message was deleted, and
 * otherwise reopens this category without a refresh.
 */
using System;
using UnityEngine.UI;
using TMPro;
using VirtualList;

public class SubMailItemPrefab : ListItemPrefab, IViewFor<Mailbox.MessageDetails>
{
    public TextMeshProUGUI timestamp;

    public void Set(Mailbox.MessageDetails message)
    {
        string headerText = message.HeaderText;

        Set(message.body.icon,
            headerText,
            OpenDetailsMailPanelToMessage(message),
            0);

        timestamp.text =
            $"{message.CreatedLocalTime.ToShortDateString()}\n{message.CreatedLocalTime.ToShortTimeString()}";

        button.image.CrossFadeAlpha(message.IsRead ? 0.4f : 1f, 0, true);
    }

    private Action OpenDetailsMailPanelToMessage(Mailbox.MessageDetails message)
    {
        var category = message.category;

        return () => DetailsMailPanel.Open(
            message,
            lastDelete => OnBackFromDetails(category, lastDelete));
    }

    private void OnBackFromDetails(Mailbox.Category category, bool lastDelete)
    {
        if (lastDelete)
            UIMgr.Instance.GotoPanel(typeof(MailPanel));
        else
            SubMailPanel.Open(category, true);
    }
}
