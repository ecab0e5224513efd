/*
 * Popup panel that shows a council member's full-body portrait and plays the unlock reveal.
 * Opening runs the art intro and locks the stats. The summon button starts the reveal. Closing
 * resets the art and calls ChangeToNormalStat, so the next opening starts from the locked layout.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class CouncilUnlockPanel : UIPanel {


    public CouncilUnlockAnimation unlockAnimation;
    public PersonTalkPrefab rightPerson;
    [Header("Art Pointers")]
    public SurvivorDetailsArtManager artManager;

    public Button summonCouncilBtn;
    /// <summary>
    /// Fixed full-body image that Populate assigns to rightPerson every time the panel opens.
    /// </summary>
    private static readonly ImageRef TEST_PORTRAIT = new ImageRef("/council/andrea_fullbody.tga");

    public override UIConfig.LayerNames Layer
    {
        get {return UIConfig.LayerNames.Popup; }
    }

    void Start()
    {
        EscapeButton.onClick.AddListener(OnCloseThisPanel);
        summonCouncilBtn.onClick.AddListener(UnlockCouncil);
    }

    public static void ShowCouncilUnlock()
    {

        var panel = UIMgr.Instance.FindPanel<CouncilUnlockPanel>();
        panel.Open();

    }

    protected override void OnEnter()
    {
        base.OnEnter();

        artManager.IntroEffect(false, 1f);
        Populate();
    }

    protected override void OnExit()
    {
        artManager.Reset();

        unlockAnimation.ChangeToNormalStat();
        base.OnExit();
    }

    public void OnCloseThisPanel() {
        Close();
    }

    void Populate()
    {
        rightPerson.personIcon.ImageRef = TEST_PORTRAIT;
        unlockAnimation.ChangeToLockState();
    }

    public void UnlockCouncil()
    {
        unlockAnimation.StartUnlockAnimation();
    }
}
