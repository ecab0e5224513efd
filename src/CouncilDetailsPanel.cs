///
/// UI for displaying specific details about a council member
///
public class CouncilDetailsPanel : UIPanel
{
    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }

    public CouncilDetailsDisplay councilDisplay;
    public SurvivorDetailsArtManager artManager;

    /// <summary>
    /// Finds the shared panel instance and opens it. An ICouncil that is not a Council reaches
    /// OpenToCouncilMember as null and so plays the intro with true.
    /// </summary>
    public static void ShowDetails(ICouncil councilMember, bool isUnlock = false)
    {
        CouncilDetailsPanel panel = UIMgr.Instance.FindPanel<CouncilDetailsPanel>();
        panel.councilDisplay.unlockPanel.gameObject.SetActive(isUnlock);
        panel.OpenToCouncilMember(councilMember as Council, isUnlock);
    }

    public override void Awake()
    {
        base.Awake();
        EscapeButton.onClick.AddListener(OnCloseClick);
    }

    protected override void OnDestroy()
    {
        EscapeButton.onClick.RemoveListener(OnCloseClick);
        base.OnDestroy();
    }

    /// <summary>
    /// Open runs first. The unlock overlay is initialised only when isUnlock is true, before the
    /// display is filled. A null member still reaches SetCouncil.
    /// </summary>
    public void OpenToCouncilMember(Council councilMemeber, bool isUnlock)
    {
        Open();
        councilDisplay.unlockPanel.gameObject.SetActive(isUnlock);
        if (isUnlock)
        {
            councilDisplay.unlockPanel.init(councilMemeber);
        }
        councilDisplay.SetCouncil(councilMemeber);
        if (councilMemeber != null)
        {
            artManager.IntroEffect(false, 1f);
        }
        else
        {
            artManager.IntroEffect(true, 1f);
        }
    }

    /// <summary>
    /// Resets the art before the base exit logic runs.
    /// </summary>
    protected override void OnExit()
    {
        artManager.Reset();
        base.OnExit();
    }

    /// <summary>
    /// Closing also navigates back to the council roster panel.
    /// </summary>
    void OnCloseClick()
    {
        Close();
        UIMgr.Instance.GotoPanel(typeof(CouncilMemberRosterPanel));
    }
}
