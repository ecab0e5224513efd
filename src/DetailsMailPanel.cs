/*
 * Shows one mail message in a popup panel. Open stores the message and a close callback on the
 * shared panel instance and then opens it. OnEnter fills the header, the expiry text and a body
 * view built by the prefab factory, and opening an unread message marks it read both on the
 * message object and through MailboxMessages. Claiming and deleting go through MailboxMessages
 * with the UI lock and the standard error handler. Each way out passes the close callback a flag
 * telling whether the last message of the category was deleted, and Open must run before OnEnter
 * because OnEnter reads _message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VirtualList;

public class DetailsMailPanel : UIPanel
{
    /// <summary>
    /// Seconds passed to ExcitingPanel.OpenForAsyncRewards while it waits for the claimed
    /// attachments.
    /// </summary>
    private const float ATTACHMENT_ACCEPT_DISPLAY_TIMEOUT = 10f;

    // ─────────── unity inspector links ───────────
    public Button          deleteBtn;
    public Button          claimBtn;
    public Button          confirmBtn;
    public TextMeshProUGUI confirmBtnTxt;
    public TextMeshProUGUI headerTxt;
    public TextMeshProUGUI expirationTxt;
    public RectTransform   reportList;
    public MailPrefabFactory prefabFactory;

    private Mailbox.MessageDetails _message;
    /// <summary>
    /// Receives true only when the panel closes after deleting the last message in the category;
    /// when it is null the panel closes itself instead.
    /// </summary>
    private Action<bool>           _onClose;

    private static readonly LanguageManager.Key _claimText   = "RewardClaimed";
    private static readonly LanguageManager.Key _confirmText = "ConfirmBtn";

    // ─────────── lifecycle ───────────
    public override UIConfig.LayerNames Layer => UIConfig.LayerNames.Popup;

    public void Start()
    {
        EscapeButton.onClick.AddListener(OnClose);
        confirmBtn.onClick.AddListener(OnClose);
        claimBtn.onClick.AddListener(OnClaim);
        deleteBtn.onClick.AddListener(OnDelete);
    }

    /// <summary>
    /// The fields are set before Open so that OnEnter sees this message and callback.
    /// </summary>
    public static void Open(Mailbox.MessageDetails message, Action<bool> onClose)
    {
        var panel = UIMgr.Instance.FindPanel<DetailsMailPanel>();
        panel._message = message;
        panel._onClose  = onClose;
        panel.Open();
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        // The default state is confirm shown and claim hidden; ConfigureClaimButton changes this
        // only when the message carries attachments.
        claimBtn.gameObject.SetActive(false);
        confirmBtn.gameObject.SetActive(true);

        // Removes the body view left from a previously shown message before a new one is added.
        reportList.ClearChildren();
        headerTxt.text = _message.HeaderText;

        // The local flag is updated at once and the read mark is sent for the category and message
        // id; messages that are already read skip both steps.
        if (_message.IsUnread)
        {
            _message.MarkAsRead();
            MailboxMessages.MarkAsRead(_message.category.id, _message.msgId);
        }

        SetExpiration(_message);

        // The view is parented without keeping its world position so it takes the list's layout,
        // and it is filled only if it implements the message view interface.
        MonoBehaviour prefab = prefabFactory.Create(_message.PrefabKey);
        if (prefab != null)
        {
            prefab.transform.SetParent(reportList, false);
            if (prefab is VirtualList.IViewFor<Mailbox.MessageDetails> view)
                view.Set(_message);
            prefab.gameObject.SetActive(true);
        }

        ConfigureClaimButton();
    }

    private void ConfigureClaimButton()
    {
        // Messages without attachments keep the defaults set in OnEnter; otherwise confirm is
        // hidden, claim visibility follows IncludesUnclaimedRewards, and the text picks the
        // claimed key or the confirm key.
        if (_message.attachments != null && _message.attachments.Length > 0)
        {
            confirmBtn.gameObject.SetActive(false);

            claimBtn.gameObject.SetActive(_message.IncludesUnclaimedRewards);
            confirmBtnTxt.text = _message.IncludesUnclaimedRewards
                               ? _claimText.Resolved
                               : _confirmText.Resolved;
        }
    }

    protected override void OnExit()
    {
        // Drops the message reference and the body view when the panel leaves.
        _message = null;

        if (reportList != null)
            reportList.ClearChildren();

        base.OnExit();
    }

    // ─────────── callbacks / closing helpers ───────────
    private void OnClose()
    {
        CloseAndRunCloseAction(false);
    }

    private void OnCloseAfterLastDelete()
    {
        CloseAndRunCloseAction(true);
    }

    /// <summary>
    /// Calls the close callback with the flag, or closes the panel directly when no callback was
    /// given, in which case navigation is left to the callback.
    /// </summary>
    private void CloseAndRunCloseAction(bool lastDelete)
    {
        if (_onClose != null)
            _onClose(lastDelete);
        else
            Close();
    }

    // ─────────── claim / delete ───────────
    private void OnClaim()
    {
        // The flag is cleared before the request so that ConfigureClaimButton hides the claim
        // button right away.
        _message.IncludesUnclaimedRewards = false;
        ConfigureClaimButton();

        // Opens the reward display sized to the attachment count, using the timeout above; the
        // accept call has a null success callback, and its errors go to the standard handler that
        // also unlocks the UI.
        ExcitingPanel.OpenForAsyncRewards(
            _message.attachments.Length,
            ATTACHMENT_ACCEPT_DISPLAY_TIMEOUT);

        MailboxMessages.AcceptAllAttachments(
            _message.msgId,
            null,
            ErrorPanel.DoStandardErrorUnlockUI);
    }

    private void OnDelete()
    {
        // The UI stays locked until the delete succeeds or the error handler unlocks it.
        UIMgr.Instance.IsUILocked = true;

        // Unclaimed rewards are accepted first; the flag is cleared before the call so that, when
        // its success callback re-enters OnDelete, the second pass takes the delete branch.
        if (_message.IncludesUnclaimedRewards)
        {
            _message.IncludesUnclaimedRewards = false;

            MailboxMessages.AcceptAllAttachments(
                _message.msgId,
                _ => OnDelete(),
                ErrorPanel.DoStandardErrorUnlockUI);
        }
        else
        {
            // Chosen before deleting: an inbox size of 1 means this message is the last one, so
            // the callback later receives true.
            Action close = (_message.category.InboxSize == 1)
                         ? (Action)OnCloseAfterLastDelete
                         : OnClose;

            MailboxMessages.Delete(
                _message.category.id,
                _message.msgId,
                null,
                _ =>
                {
                    UIMgr.Instance.IsUILocked = false;
                    close();
                },
                ErrorPanel.DoStandardErrorUnlockUI);
        }
    }

    // ─────────── misc ───────────
    private void SetExpiration(Mailbox.MessageDetails message)
    {
        // Does nothing when the expiry text is not linked, and an expires value of 0 blanks the
        // text.
        if (expirationTxt != null)
        {
            if (message.expires == 0)
            {
                expirationTxt.text = string.Empty;
                return;
            }

            // Shown in local time and formatted as year-month-day hour:minute on a 24-hour clock.
            DateTime expires = TalreRia.TimeUtil.TimeSinceEpoch(message.expires).ToLocalTime();

            expirationTxt.text = expires.ToString("yyyy-MM-dd HH:mm");
        }
    }
}
