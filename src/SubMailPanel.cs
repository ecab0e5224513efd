/*
 * Lists the messages of one mail category that fall inside its known batch, with the highest id
 * first. Open sets the category, opens the panel and by default fetches messages from the top.
 * While the panel is open, a coroutine checks every half second and requests older messages when
 * the list is scrolled near the bottom, until the category reports it is at the bottom. At most
 * one request runs at a time: _activeRequest guards both paths and is dropped on completion or
 * after a five-second timeout. Scroll positions are kept per category id across visits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VirtualList;

public class SubMailPanel : UIPanel
{
    // ────────────── tunables ──────────────
    private const float LOAD_INTERVAL = 0.5f;
    private const float REQUEST_TIMEOUT = 5f;

    // ────────────── inspector links ──────────────
    public Button              editBtn;
    public Button              refreshBtn;
    public TextMeshProUGUI     headerTxt;
    public AbstractVirtualList messageList;
    public NotificationIcon    refreshNotification;

    // ────────────── state ──────────────
    private Dictionary<int, float> _scrollPositions = new Dictionary<int, float>();
    private Mailbox.Category       _category;
    /// <summary>
    /// Inbox size recorded at the last completed refresh, used as the baseline for the badge; for
    /// example, 20 at refresh and 23 now gives a badge of 3.
    /// </summary>
    private int _inboxSizeAtRefresh;
    private Coroutine pollCoroutine;
    private Mailbox.BaseRequest _activeRequest;

    // ────────────── lifecycle ──────────────
    public override UIConfig.LayerNames Layer => UIConfig.LayerNames.Popup;

    public void Start()
    {
        EscapeButton.onClick.AddListener(OnClose);
        refreshBtn.onClick.AddListener(OnRefresh);
    }

    public static void Open(Mailbox.Category category, bool suppressRefresh = false)
    {
        // _category must be set before Open because OnEnter reads it; the refresh starts only
        // after the panel is open.
        var panel = UIMgr.Instance.FindPanel<SubMailPanel>();
        panel._category = category;
        panel.Open();

        if (!suppressRefresh)
            panel.OnRefresh();
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        headerTxt.text = _category.name;
        _inboxSizeAtRefresh = _category.InboxSize;

        SetRefreshCount();
        SetListSource();

        // Categories that have not been visited before start at the top.
        if (!_scrollPositions.TryGetValue(_category.id, out float pos))
            pos = 1; // top-most

        messageList.scrollRect.verticalNormalizedPosition = pos;

        Account.Instance.mailbox.OnCountChanges += SetRefreshCount;
        pollCoroutine = StartCoroutine(CheckForOlderEntries());
    }

    protected override void OnExit()
    {
        // persist scroll
        _scrollPositions[_category.id] = messageList.scrollRect.verticalNormalizedPosition;

        // cleanup state
        ClearActiveRequest();
        _category = null;

        // recycle cells
        if (messageList != null)
            messageList.Clear();

        Account.Instance.mailbox.OnCountChanges -= SetRefreshCount;

        // Stops the polling loop so it issues no requests once the panel has left.
        if (pollCoroutine != null)
        {
            StopCoroutine(pollCoroutine);
            pollCoroutine = null;
        }

        base.OnExit();
    }

    private void OnClose()
    {
        Close();
        UIMgr.Instance.GotoPanel(typeof(MailPanel));
    }

    /// <summary>
    /// Resets the badge baseline to the current inbox size and frees the request slot so the next
    /// refresh or poll can run, then rebuilds the list.
    /// </summary>
    private void OnRequestComplete()
    {
        _inboxSizeAtRefresh = _category.InboxSize;
        SetRefreshCount();
        ClearActiveRequest();
        OnMessagesUpdated();
    }

    private void ClearActiveRequest()
    {
        // Cancels any pending timeout so it cannot clear a later request, and unsubscribes so that
        // a late completion of a dropped request no longer reaches this panel.
        CancelInvoke(nameof(ForgetActiveRequest));
        if (_activeRequest != null)
        {
            _activeRequest.Complete -= OnRequestComplete;
            _activeRequest = null;
        }
    }

    // ────────────── refresh ──────────────
    public void OnRefresh()
    {
        // Only one request runs at a time, so taps during a fetch are ignored.
        if (_activeRequest != null)
            return; // already busy

        _activeRequest = Account.Instance.mailbox.batchManager.FetchMessagesFromTop(_category);
        _activeRequest.Complete += OnRequestComplete;

        // If Complete never fires, the slot is freed after REQUEST_TIMEOUT seconds so that
        // refreshing and polling can resume.
        Invoke(nameof(ForgetActiveRequest), REQUEST_TIMEOUT);
    }

    // ────────────── helpers ──────────────
    private void SetRefreshCount()
    {
        // Clamped at 0 so that a shrinking inbox, for example after a delete, shows no negative
        // count.
        refreshNotification.SetCount(Mathf.Max(0, _category.InboxSize - _inboxSizeAtRefresh));
    }

    private void OnMessagesUpdated()
    {
        SetListSource();
    }

    private void ForgetActiveRequest()
    {
        ClearActiveRequest();
    }

    private void SetListSource()
    {
        // Only messages contained in the batch manager's known batch are shown, and sorting by
        // descending msgId puts the highest id first.
        Mailbox.Batch batch = Account.Instance.mailbox.batchManager.GetOrMakeKnownBatch(_category);

        var visible = new List<Mailbox.MessageDetails>();
        for (int i = 0; i < _category.messages.Count; ++i)
        {
            if (batch.Contains(_category.messages[i]))
                visible.Add(_category.messages[i]);
        }

        visible.Sort((a, b) => b.msgId.CompareTo(a.msgId));

        messageList.SetSource(
            new SimpleSource<Mailbox.MessageDetails, SubMailItemPrefab>(visible));
    }

    // ────────────── poll-for-more loop ──────────────
    private IEnumerator CheckForOlderEntries()
    {
        Mailbox.BatchManager manager = Account.Instance.mailbox.batchManager;

        // The loop ends once the category is at the bottom; the wait comes first, so checks are at
        // least LOAD_INTERVAL apart.
        while (!manager.CategoryIsAtBottom(_category))
        {
            yield return Yielders.Seconds(LOAD_INTERVAL);

            if (_activeRequest == null && ScrollbarAtBottom())
            {
                _activeRequest = manager.FetchOlderMessagesFromBottom(_category);
                _activeRequest.Complete += OnRequestComplete;

                Invoke(nameof(ForgetActiveRequest), REQUEST_TIMEOUT);
            }
        }
    }

    private bool ScrollbarAtBottom()
    {
        // A normalized position below 0.1 means the view is within the last tenth of the scroll
        // range, where 0 is the bottom.
        return messageList.scrollRect.verticalNormalizedPosition < 0.1f;
    }
}
