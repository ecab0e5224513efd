/*
 * A popup that switches between the player power and community power leaderboards. Show, or
 * switching a toggle on, records the chosen type, locks the UI and requests that leaderboard from
 * the server. The static success callbacks unlock the UI, populate the matching display, and then
 * either open the panel or, if it is already entered, refresh which display and toggle are active.
 * Errors go to ErrorPanel.DoStandardErrorUnlockUI. _leaderboardType is the state shared by the
 * toggle handlers and UpdateDisplays. OnExit runs the close action passed to Show.
 */
using AlvaTra.UI.Scripts.Leaderboard;
using ServerData;
using ServerData.Power;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Validation;
using System;
using System.Collections.Generic;

public class LeaderboardPanel : UIPanel {
    [Required(1, "LeaderboardPanel requires a header assigned.", false, false)]
    public TextMeshProUGUI headerTitleTxt;

    [Required(1, "LeaderboardPanel requires a player leaderboard toggle assigned.", false, false)]
    public Toggle _playerPowerLeaderboardToggle;

    [Required(1, "LeaderboardPanel requires a community leaderboard toggle assigned.", false, false)]
    public Toggle _communityPowerLeaderboardToggle;

    [Required(1, "LeaderboardPanel requires a leaderboard display assigned.", false, false)]
    public PlayerPowerLeaderboardDisplay _PlayerPowerLeaderboardDisplay;

    [Required(1, "LeaderboardPanel requires a leaderboard display assigned.", false, false)]
    public CommunityPowerLeaderboardDisplay _CommunityPowerLeaderboardDisplay;

    private List<PlayerLBEntry> _powerLeaderBoardEntries;

    private LeaderboardType _leaderboardType;

    private Action _onCloseAction;

    public override UIConfig.LayerNames Layer {
        get { return UIConfig.LayerNames.Popup; }
    }

    /// <summary>
    /// The listeners added here are removed again in OnDestroy.
    /// </summary>
    public override void Awake() {
        base.Awake();
        EscapeButton.onClick.AddListener(Close);
        _playerPowerLeaderboardToggle.onValueChanged.AddListener(OnPlayerPowerToggleValueChanged);
        _communityPowerLeaderboardToggle.onValueChanged.AddListener(OnCommunityPowerToggleValueChanged);
        headerTitleTxt.text = LanguageManager.Get("LeaderBoardHeaderTitle");
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        EscapeButton.onClick.RemoveListener(Close);
        _playerPowerLeaderboardToggle.onValueChanged.RemoveAllListeners();
        _communityPowerLeaderboardToggle.onValueChanged.RemoveAllListeners();
    }

    /// <summary>
    /// This handler fires both when the toggle turns on and when it turns off. Only switching to a
    /// type that is not already current sends a request. The type is recorded before the reply
    /// arrives, so a repeated click while waiting does nothing.
    /// </summary>
    private void OnPlayerPowerToggleValueChanged(bool isOn) {
        if (!isOn || _leaderboardType == LeaderboardType.PlayerPower) {
            return;
        }

        _leaderboardType = LeaderboardType.PlayerPower;
        UIMgr.Instance.IsUILocked = true;
        PowerLeaderboardMessages.GetPlayerLeaderboard(false, 0, OnGetPlayerPowerLeaderboardEntriesSuccess, ErrorPanel.DoStandardErrorUnlockUI);
    }

    private void OnCommunityPowerToggleValueChanged(bool isOn) {
        if (!isOn || _leaderboardType == LeaderboardType.CommunityPower) {
            return;
        }

        _leaderboardType = LeaderboardType.CommunityPower;
        UIMgr.Instance.IsUILocked = true;
        PowerLeaderboardMessages.GetGuildLeaderboard(false, 0, OnGetCommunityPowerLeaderboardEntriesSuccess, ErrorPanel.DoStandardErrorUnlockUI);
    }

    /// <summary>
    /// Static entry point that works on the panel found through UIMgr. The default case unlocks the
    /// UI itself, because no request is sent and so no callback will unlock it.
    /// </summary>
    public static void Show(LeaderboardType leaderboardType = LeaderboardType.PlayerPower, Action closeAction = null) {
        UIMgr.Instance.IsUILocked = true;
        var leaderboardPanel = UIMgr.Instance.FindPanel<LeaderboardPanel>();
        leaderboardPanel._leaderboardType = leaderboardType;
        leaderboardPanel._onCloseAction = closeAction;
        switch (leaderboardType) {
            case LeaderboardType.PlayerPower:
                PowerLeaderboardMessages.GetPlayerLeaderboard(false, 0, OnGetPlayerPowerLeaderboardEntriesSuccess, ErrorPanel.DoStandardErrorUnlockUI);
                break;
            case LeaderboardType.CommunityPower:
                PowerLeaderboardMessages.GetGuildLeaderboard(false, 0, OnGetCommunityPowerLeaderboardEntriesSuccess, ErrorPanel.DoStandardErrorUnlockUI);
                break;
            default:
                UIMgr.Instance.IsUILocked = false;
                break;
        }
    }

    /// <summary>
    /// Static so that it can be passed as a callback; the panel is looked up again when the reply
    /// arrives. Populate runs before Open so that OnEnter shows a filled display. If the panel is
    /// already entered, OnEnter will not run again, so UpdateDisplays is called directly.
    /// </summary>
    private static void OnGetPlayerPowerLeaderboardEntriesSuccess(NetMsg.Response response) {
        UIMgr.Instance.IsUILocked = false;
        var leaderboardPanel = UIMgr.Instance.FindPanel<LeaderboardPanel>();
        var leaderboardResponse = LeaderboardResponse<PlayerLBEntry>.ParseResponse(response);
        leaderboardPanel._PlayerPowerLeaderboardDisplay.Populate(leaderboardResponse.view);
        if (leaderboardPanel.Entered) {
            leaderboardPanel.UpdateDisplays();
            return;
        }

        leaderboardPanel.Open();
    }

    private static void OnGetCommunityPowerLeaderboardEntriesSuccess(NetMsg.Response response) {
        UIMgr.Instance.IsUILocked = false;
        var leaderboardPanel = UIMgr.Instance.FindPanel<LeaderboardPanel>();
        var leaderboardResponse = LeaderboardResponse<GuildLBEntry>.ParseResponse(response);
        leaderboardPanel._CommunityPowerLeaderboardDisplay.Populate(leaderboardResponse.view);
        if (leaderboardPanel.Entered) {
            leaderboardPanel.UpdateDisplays();
            return;
        }

        leaderboardPanel.Open();
    }

    /// <summary>
    /// Each entry syncs both the visible display and the toggles to _leaderboardType.
    /// </summary>
    protected override void OnEnter() {
        base.OnEnter();
        UpdateDisplays();
    }

    private void UpdateDisplays() {
        UpdateLeaderboardDisplays();
        UpdateToggles();
    }

    private void UpdateLeaderboardDisplays() {
        _PlayerPowerLeaderboardDisplay.gameObject.SetActive(_leaderboardType == LeaderboardType.PlayerPower);
        _CommunityPowerLeaderboardDisplay.gameObject.SetActive(_leaderboardType == LeaderboardType.CommunityPower);
    }

    /// <summary>
    /// Setting isOn raises onValueChanged, which calls back into the toggle handlers. Those
    /// handlers return early because the value is either off or already matches _leaderboardType,
    /// so no new request is sent.
    /// </summary>
    private void UpdateToggles() {
        _playerPowerLeaderboardToggle.isOn = _leaderboardType == LeaderboardType.PlayerPower;
        _communityPowerLeaderboardToggle.isOn = _leaderboardType == LeaderboardType.CommunityPower;
    }

    /// <summary>
    /// The close action stays set until the next Show replaces it; Show sets it to null when no
    /// action is passed.
    /// </summary>
    protected override void OnExit() {
        base.OnExit();
        if (_onCloseAction != null) {
            _onCloseAction();
        }
    }
}
