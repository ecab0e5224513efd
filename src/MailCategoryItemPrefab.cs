/*
 * Fills one row of the mail category list. Categories with an empty inbox get a disabled button,
 * no click action and a background faded to 40% alpha, while the others open SubMailPanel for
 * their category. The badge shows the unread received count.
 */
using System;
using UnityEngine.UI;
using VirtualList;

public class MailCategoryItemPrefab : ListItemPrefab, IViewFor<Mailbox.Category>
{
    public Image background;

    public void Set(Mailbox.Category category)
    {
        bool enabled = category.InboxSize > 0;

        button.interactable = enabled;

        Action onClick = null;
        if (enabled)
            onClick = () => SubMailPanel.Open(category);

        Set(category.icon,
            category.name,
            onClick,
            category.counts.received.unread);

        background.CrossFadeAlpha(enabled ? 1f : 0.4f, 0, true);
    }
}
