/*
 * Popup that shows a landmark's battle leaderboard. Show writes the landmark name into the
 * subheader, locks the UI and requests the leaderboard. On success, the static callback unlocks
 * the UI, parses the response, fills the display and opens the panel. On failure, the standard
 * error handler unlocks the UI and the panel stays closed.
 */
using AlvaTra.UI.Scripts.Leaderboard;
using ServerData;
using ServerData.Landmark;
using TMPro;
using Validation;

public class LandmarkLeaderboardPanel : UIPanel
{
    [Required(ValidationCheck.DeepCheck, "LandmarkLeaderboardPanel requires a subheader assigned.")]
    public TextMeshProUGUI subheaderTitleTxt;

    [Required(ValidationCheck.DeepCheck, "LandmarkLeaderboardPanel requires a leaderboard display assigned.")]
    public LandmarkLeaderboardDisplay _Display;

    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }

    public override void Awake()
    {
        base.Awake();

        // Removed again in OnDestroy so the listener does not outlive the panel.
        EscapeButton.onClick.AddListener(Close);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        EscapeButton.onClick.RemoveListener(Close);
    }

    public static void Show(Landmark landmark)
    {
        LandmarkLeaderboardPanel panel = UIMgr.Instance.FindPanel<LandmarkLeaderboardPanel>();
        panel.subheaderTitleTxt.text = landmark.name;

        UIMgr.Instance.IsUILocked = true;

        NetMsg.CallbackDelegate OnSuccess = OnGetLeaderboardEntriesSuccess;
        NetMsg.CallbackDelegate OnFailure = ErrorPanel.DoStandardErrorUnlockUI;

        LandmarkMessages.GetBattleLeaderboard(landmark.id, false, 0, OnSuccess, OnFailure);
    }

    private static void OnGetLeaderboardEntriesSuccess(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;

        // The callback is static, so it looks up the panel again instead of capturing it.
        LandmarkLeaderboardPanel panel = UIMgr.Instance.FindPanel<LandmarkLeaderboardPanel>();
        LeaderboardResponse<LandmarkLBEntry> leaderboardResponse = LeaderboardResponse<LandmarkLBEntry>.ParseResponse(response);

        panel._Display.Populate(leaderboardResponse.view);

        // Show ourselves
        panel.Open();
    }
}
