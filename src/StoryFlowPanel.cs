/*
 * Drives the popup that walks the player through a story chapter by chapter. Show and
 * CloseAfterAnimation configure the shared panel instance and reset its StoryFlowController before
 * Open, and OnEnter rebuilds the layout from that controller. The layout covers the speaker
 * portrait on the computed side, the chapter text and progress, and either a continue button while
 * narrative remains or an action button for claim or goto. Claiming sends a server request keyed
 * by the story id; on success the main group hides and StoryFinishPrefab plays its reward
 * animation, whose back button returns through CloseAfterAnimation. While entered, the panel also
 * relays out whenever the character's objective chains change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// ReSharper disable once CheckNamespace

/*
 * Goal is to have the entire story flow thru this single panel, showing individual dialog lines within a chapter, and
 *   allowing users to claim the rewards
 * Requirements are not the responsibility of this panel. Just need to control if it's visible
 */
public class StoryFlowPanel : UIPanel
{
    public TextMeshProUGUI titleTxt;
    public TextMeshProUGUI subTitleTxt;
    public TextMeshProUGUI chapterTxt;
    public TextMeshProUGUI actionTxt;
    public TextMeshProUGUI descripTxt;
    public TextMeshProUGUI continueTxt;
    public ProgressItem progressBar;
    public GameObject challengeView;
    public RewardsView rewardsView;
    private GameObject rewardsGameObject;
    public GameObject mainPanelGroup;

    public Button actionButton;
    public Button continueNarrativeButton;

    public PersonTalkPrefab leftPerson;
    public PersonTalkPrefab rightPerson;
    
    public StoryFinishPrefab storyFinishPrefab;
    private GameObject storyFinishGameObject;
 

    /// <summary>
    /// One controller lives for the panel's lifetime and is rebound to a story through
    /// ResetPanelInfo.
    /// </summary>
    private StoryFlowController storyFlowController = new StoryFlowController();
    private Character chr;
    private Action onStoryComplete;
    private IStory targetStory;
    private Council councilMember;
    
    public float continueButtonDelay = 0.3f;
    /// <summary>
    /// Captured when claiming so the finish screen can show the last line after the server
    /// responds.
    /// </summary>
    private IDialogueLine lastDialogLine;

    private bool wasShowingLeftSideSpeaker;
    /// <summary>
    /// Set only by ResetPanelInfo. It stays true until a later reset passes false, as the reopen in
    /// CloseAfterAnimation does.
    /// </summary>
    private bool doClaimImmediately = false;

    public override UIConfig.LayerNames Layer
    {
        get { return UIConfig.LayerNames.Popup; }
    }

    public static void Show(IStory story, Action onStoryComplete, Council councilMember, bool immediatelyClaim = false)
    {
        StoryFlowPanel panel = UIMgr.Instance.FindPanel<StoryFlowPanel>();
        panel.councilMember = councilMember;
        panel.onStoryComplete = onStoryComplete;
        panel.ResetPanelInfo(story, immediatelyClaim);
        panel.Open();
    }

    public static void CloseAfterAnimation()
    {
        StoryFlowPanel panel = UIMgr.Instance.FindPanel<StoryFlowPanel>();
        // A finished story runs the completion callback and closes. Otherwise the panel is rebound
        // to the same story, then closed and opened again so its enter logic rebuilds the layout
        // for the next chapter.
        if (panel.targetStory.IsComplete())
        {
            panel.onStoryComplete?.Invoke();
            panel.Close();
        }
        else
        {
            panel.ResetPanelInfo(panel.targetStory);
            panel.Close();
            panel.Open();
        }
    }

    public void ResetPanelInfo(IStory story, bool claimImmediately = false)
    {
        targetStory = story;
        doClaimImmediately = claimImmediately;
        storyFlowController.Set(targetStory);
    }

    public override void Awake()
    {
        EscapeButton.onClick.AddListener(ClosePanel);
        chr = Character.Instance;
        chapterTxt.text = String.Empty;
        subTitleTxt.text = String.Empty;
        if (storyFinishGameObject == null)
            storyFinishGameObject = storyFinishPrefab.gameObject;
        if (rewardsGameObject == null)
            rewardsGameObject = rewardsView.gameObject;
        // The finish screen's two speakers are asked to cache their vectors here, during the
        // panel's Awake.
        storyFinishPrefab.leftPerson.TryCacheVectors();
        storyFinishPrefab.rightPerson.TryCacheVectors();
        base.Awake();
       
    }

    void ClosePanel()
    {
        CouncilDetailsPanel.ShowDetails(councilMember,false);
        Close();
    }
    protected override void OnDestroy()
    {
        EscapeButton.onClick.RemoveAllListeners();
        base.OnDestroy();
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        Subscribe();
        // In immediate-claim mode the normal layout is skipped and the claim request is sent right
        // away.
        if (doClaimImmediately == true)
        {
            ImmediatelyClaim();
            return;
        }
        UpdateLayout();
    }

    void UpdateLayout()
    {
        // A complete story leaves whatever is currently shown untouched.
        if (storyFlowController.IsStoryComplete())
        {
            return;
        }
        mainPanelGroup.SetActive(true);
        storyFinishGameObject.SetActive(false);
        UpdateButtons();
        UpdateNarrativeDisplay();
        UpdateText();
        UpdateRewards();
        UpdateBottomLayout();
    }

    private void UpdateButtons()
    {
        // Listeners are cleared first because this runs on every layout refresh; without it, each
        // refresh would add another handler to the same button.
        actionButton.onClick.RemoveAllListeners();
        continueNarrativeButton.onClick.RemoveAllListeners();

        bool hasNarrativeToRead = storyFlowController.HasNarrativeToRead();
        bool shouldDisplayClaimButton = storyFlowController.IsClaimable();
        bool shouldDisplayGotoButton = targetStory.CurrentChapter.HasIncompleteReqForGoto();
        continueNarrativeButton.gameObject.SetActive(hasNarrativeToRead);
        if (hasNarrativeToRead)
            continueNarrativeButton.onClick.AddListener(OnContinueNarrativeClick);

        // Do not show choices/rewards until you complete the narrative
        actionButton.gameObject.SetActive(!hasNarrativeToRead && (shouldDisplayClaimButton || shouldDisplayGotoButton));

        // Claim wins over goto when both apply. While narrative remains, neither action is wired
        // and the button stays hidden.
        if (!hasNarrativeToRead && shouldDisplayClaimButton)
        {
            actionButton.onClick.AddListener(OnClaimButtonClicked);
            actionTxt.text = LanguageManager.Get("ClaimActionTxt");
        }
        else if (!hasNarrativeToRead && shouldDisplayGotoButton)
        {
            // The listener is whatever goto action the chapter returns for its next unmet
            // requirement.
            actionButton.onClick.AddListener(targetStory.CurrentChapter.GetNextIncompleteReqGoto());
            actionTxt.text = LanguageManager.Get("ObjectiveGotoActionTxt");
        }
    }

    private void UpdateNarrativeDisplay()
    {
        IDialogueLine dialog = storyFlowController.GetCurrentDialogLine();
        PresentationDirection side = storyFlowController.GetPresentationSide();
        // The portrait is shown only for the first line or when the speaker changes.
        bool showPortrait = storyFlowController.IsNewOrDifferentSpeaker();

        switch (side)
        {
            case PresentationDirection.Left:
                leftPerson.Show(dialog, showPortrait, side);
                rightPerson.Hide();
                break;
            case PresentationDirection.Right:
                leftPerson.Hide();
                rightPerson.Show(dialog, showPortrait, side);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void UpdateText()
    {
        titleTxt.text = targetStory.Title;
        chapterTxt.text = targetStory.CurrentChapter.Title;
        descripTxt.text = targetStory.CurrentChapter.GetRequirementsDescription();
        // The continue hint stays visible until the chapter is marked read.
        continueTxt.gameObject.SetActive(!targetStory.CurrentChapter.IsRead());
        float progressPercentage = targetStory.CurrentChapter.GetCompletionPercentage();
        progressBar.SetProgressBarWithPerc(progressPercentage, false, true, 1.5f);
    }

    private void OnContinueNarrativeClick()
    {
        // HasNarrativeToRead also skips blank lines before the line is advanced.
        if (!storyFlowController.HasNarrativeToRead())
            return;
        storyFlowController.OnDialogueLineRead();
        UpdateLayout();
        StartCoroutine(DelayEnableContinueNarrativeButton());
    }

    IEnumerator DelayEnableContinueNarrativeButton()
    {
        // Blocks the button for continueButtonDelay seconds, 0.3 by default, so a fast second tap
        // cannot advance two lines.
        continueNarrativeButton.interactable = false;
        yield return Yielders.Seconds(continueButtonDelay);
        continueNarrativeButton.interactable = true;
    }

    private void UpdateBottomLayout()
    {
        var animateComplete = targetStory.CurrentChapter.IsRead();
        // you have already read the narrative as well as the challenge and are merely
        // representing the LOOT states ready, sent, empty
        challengeView.SetActive(animateComplete);
        // Challenge and rewards show only after the chapter's narrative has been read.
        rewardsGameObject.SetActive(animateComplete);

    }

    private void UpdateRewards()
    {
        rewardsView.ShowRewards(targetStory.CurrentChapter.Rewards, false, 0f);
    }

    private void OnGoToButtonClicked()
    {
        Close();
        if (targetStory.CurrentChapter.HasIncompleteReqForGoto())
        {
            targetStory.CurrentChapter.GetNextIncompleteReqGoto()();
        }
    }

    private void ImmediatelyClaim()
    {
        // The main group and the finish screen both stay hidden while the claim request is
        // pending.
        mainPanelGroup.SetActive(false);
        storyFinishGameObject.SetActive(false);
        OnClaimButtonClicked();
    }
    
    private void OnClaimButtonClicked()
    {
        // The line and side are recorded before the request because the success callback needs
        // them and the story's state may change after the claim.
        lastDialogLine = storyFlowController.GetCurrentDialogLine();
        wasShowingLeftSideSpeaker = storyFlowController.GetPresentationSide() == PresentationDirection.Left;
        ObjectiveMessages.ClaimRewardForObjective(targetStory.Id, OnSuccessfulObjectiveClaim, OnClaimFailure);
    }
    
    private void OnSuccessfulObjectiveClaim(NetMsg.Response response)
    {
        // Completion is read when the response arrives. True selects the slam board and story
        // header; false selects the scroll board and chapter header.
        var storyComplete = targetStory.IsComplete();
        mainPanelGroup.SetActive(false);
        var eph = new ServerData.Reward.EphemeralResponse();
        // The response body is deserialized into an EphemeralResponse to get the reward list that
        // is handed to the finish screen.
        response.DeserializeInto(eph);
        storyFinishGameObject.SetActive(true);
        storyFinishPrefab.PlayAnimation(lastDialogLine, eph.rewards, wasShowingLeftSideSpeaker, storyComplete);
    }

    private void OnClaimFailure(NetMsg.Response response)
    {
        // Close is passed to the standard error panel as its callback.
        ErrorPanel.DoStandardError(response, Close);
    }

    protected override void OnExit()
    {
        base.OnExit();
        // Pairs with Subscribe in OnEnter, so the handler is attached only while the panel is
        // entered.
        Unsubscribe();
    }

    private void Subscribe()
    {
        chr.ObjectiveChainsChanged += ForceUpdateLayout;
    }

    private void ForceUpdateLayout()
    {
        // The controller is rebound first so readIndex and the read flag match the changed
        // objective data before the layout is rebuilt.
        ResetPanelInfo(targetStory);
        UpdateLayout();
    }

    private void Unsubscribe()
    {
        chr.ObjectiveChainsChanged -= ForceUpdateLayout;
    }
}
