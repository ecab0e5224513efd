/*
 * Drives the HUD objective widget for the character's main objective chain. It finds that chain,
 * shows the speaker avatar and requirement text for the active objective, and sets the claim
 * button, go-to button and notification markers from that objective's state. Avatar clicks either
 * play the story overlay or toggle an info panel that hides itself after ShowDelay seconds, using
 * one shared timer coroutine. Claiming a completed objective sends a request, and on success it
 * raises a collect effect and shows one floating text per reward in turn.
 * UpdateMainObjectiveDisplay is the refresh entry point, and the other handlers assume it has
 * already found the chain.
 */
using Core.Utility.GameEvents;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UI.FloatyText;
using UI.HUD;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProgressDisplay : MonoBehaviour
{
    [Header("Text Pointers")]
    public TextMeshProUGUI speakerTxt;
    public TextMeshProUGUI progressTxt;
    public TextMeshProUGUI narrativeTxt;
    
    [Header("Button Pointers")]
    public Button claimBtn;
    public GameObject claimBtnAnchor;
    public Button gotoBtn;
    public GameObject gotoBtnAnchor;
    public Button continueBtn;
    public GameObject continueBtnAnchor;
    
    [Header("Council Pointers")]
    public WebSprite councilAvatar;
    public Button avatarBtn;
    public RectTransform avatarAnimation;
    
    [Header("Reward FX")]
    public Transform RewardFloatyTextTransform;
    
    [Header("Notification")]
    public NotificationIcon rewardNotification;
    public NotificationIcon narrativeNotification;
    
    [Header("Other Pointers")]
    public GameObject objectivesInfo;
    public HUDStoryTalk storyTalkOverlay;
    public bool disableStoryTalkOverlay;

    // Private cache
    ObjectiveChain mainObjectiveChain;
    /// <summary>
    /// Cached so the chain lookup runs only until a main chain is found.
    /// </summary>
    bool hasMainObjectiveChain;
    /// <summary>
    /// The single pending auto-hide of objectivesInfo, or null when no hide is scheduled. Every
    /// stop site clears it so DelayHidePanel can tell whether one is running.
    /// </summary>
    Coroutine timerCoroutine;
    /// <summary>
    /// Seconds between successive reward floaty texts.
    /// </summary>
    public float RewardShowDelay = 0.66f;
    /// <summary>
    /// Seconds objectivesInfo stays visible before hiding itself.
    /// </summary>
    public float ShowDelay = 3f;
    List<ServerData.Reward> currentRewards = new List<ServerData.Reward>();
    //-------------------------

    void Awake()
    {
        claimBtn.onClick.AddListener(OnClaimClick);
        avatarBtn.onClick.AddListener(OnAvatarClick);
        gotoBtn.onClick.AddListener(OnGotoButtonClick);
        
        //Toggleables
        objectivesInfo.SetActive(false);
        continueBtnAnchor.SetActive(false);
    }
    //------------------------
    void OnDestroy()
    {
        claimBtn.onClick.RemoveAllListeners();
        avatarBtn.onClick.RemoveAllListeners();
        gotoBtn.onClick.RemoveAllListeners();
    }
    //------------------------

    public void UpdateMainObjectiveDisplay()
    {
        // Every later step reads mainObjectiveChain.activeObjective, which
        // ShouldShowObjectiveDisplay has just confirmed is non-null.
        if (!ShouldShowObjectiveDisplay())
            return;
        UpdateAvatar();
        UpdateRequirementsDescription();
        UpdateButtons();
        DelayHidePanel();
    }

    bool ShouldShowObjectiveDisplay()
    {
        // Retries the lookup on each refresh until a main chain exists; until then the avatar
        // button stays hidden.
        if (!hasMainObjectiveChain)
            AssignMainObjectiveChain();
        if (!hasMainObjectiveChain)
        {
            avatarBtn.gameObject.SetActive(false);
            return false;
        }
        // The avatar button is shown only while the chain has an active objective.
        var visible = !ReferenceEquals(mainObjectiveChain.activeObjective, null);
        avatarBtn.gameObject.SetActive(visible);
        return visible;
    }

    void UpdateAvatar()
    {
        var narrative = GetNarrativeText();
        councilAvatar.ImageRef = narrative.SpeakerImageRef;
    }

    void UpdateRequirementsDescription()
    {
        progressTxt.text = mainObjectiveChain.activeObjective.GetRequirementsDescription();
        speakerTxt.text = string.Empty;
        narrativeTxt.text = string.Empty;
    }

    DialogueLine GetNarrativeText()
    {
        // Uses the first line of the end dialogue once the objective is complete, otherwise the
        // first line of the start dialogue; either way that dialogue needs at least one line.
        return (mainObjectiveChain.activeObjective.IsComplete()) ? mainObjectiveChain.activeObjective.endDialogue.lines[0] : mainObjectiveChain.activeObjective.startDialogue.lines[0];
    }

    bool IsNarrativeBlank()
    {
        return (GetNarrativeText().text.Length == 0);
    }

    void UpdateButtons()
    {
        bool complete = mainObjectiveChain.activeObjective.IsComplete();
        claimBtnAnchor.SetActive(complete);
        rewardNotification.ShowIcon(complete);
        // The narrative marker appears only for an unread objective whose chosen dialogue line has
        // text.
        narrativeNotification.ShowIcon(!mainObjectiveChain.activeObjective.IsRead() && !IsNarrativeBlank());
        // Go-to is offered only while the objective is incomplete and some requirement has a go-to
        // action.
        gotoBtnAnchor.SetActive(
            !complete &&
            mainObjectiveChain.activeObjective.HasIncompleteReqForGoto()
        );
    }

    void AssignMainObjectiveChain()
    {
        var character = Character.Instance;
        // There is no break, so if several chains have the symbol "main", the last one wins.
        for (int i = 0; i < character.objectiveChains.Count; i++)
        {
            if (character.objectiveChains[i].symbol == "main")
                mainObjectiveChain = character.objectiveChains[i];
        }
        hasMainObjectiveChain = !ReferenceEquals(mainObjectiveChain, null);
        if (hasMainObjectiveChain)
        {
            // The story overlay is bound once, when the chain is first found.
            storyTalkOverlay.AssignStory(mainObjectiveChain);
        }
    }

    void OnNarrativeComplete()
    {
        UpdateButtons();
        // Calls back into OnAvatarClick, so the overlay shows again while HasNarrative still
        // reports a narrative; otherwise the info panel toggles.
        OnAvatarClick();
    }

    public void FirstStartOpen()
    {
        // Called when the name panel closes. It expects mainObjectiveChain to be assigned already
        // and plays the story only for the first objective in the chain.
        if (mainObjectiveChain.activeObjective.firstInChain)
        {
            OnAvatarClick();
        }
    }

    void OnAvatarClick()
    {
        if (storyTalkOverlay.HasNarrative() && !disableStoryTalkOverlay)
        {
            //Char Intro Special Case
            if (avatarAnimation != null)
            {
                // Scales the avatar animation to 20 while fading it in over 0.7s, then hides it
                // and opens the story overlay, so the overlay starts only once the sequence ends.
                var seq = DOTween.Sequence();
                seq.Append(avatarAnimation.DOScale(20, 0.7f));
                // Requires a CanvasGroup on the avatar animation object.
                seq.Join(avatarAnimation.gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.7f));
                seq.AppendCallback(() =>
                {
                    avatarAnimation.gameObject.SetActive(false);
                    storyTalkOverlay.Show(OnNarrativeComplete);
                });
            }
            else
            {
                storyTalkOverlay.Show(OnNarrativeComplete);
            }
        }
        else
        {
            //Normal Case
            if (!ReferenceEquals(timerCoroutine, null))
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }
            objectivesInfo.SetActive(!objectivesInfo.activeSelf);
            DelayHidePanel();
        }
    }

    void OnGotoButtonClick()
    {
        // Does nothing when no incomplete requirement has a go-to action, even if the button is
        // still showing.
        if (!mainObjectiveChain.activeObjective.HasIncompleteReqForGoto())
        {
            return;
        }
        var onClickGoto = mainObjectiveChain.activeObjective.GetNextIncompleteReqGoto();
        onClickGoto();
    }

    // ------------ Sub-Functions ------------ //

    void DelayHidePanel()
    {
        // Starts the hide timer when the panel is visible and none is pending. Otherwise it
        // cancels a pending timer, so a second call while the panel is visible stops the countdown
        // and leaves the panel open.
        if (objectivesInfo.activeSelf && ReferenceEquals(timerCoroutine, null))
        {
            timerCoroutine = StartCoroutine(FadeObjective());
        }
        else if (!ReferenceEquals(timerCoroutine, null))
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
        }
    }

    IEnumerator FadeObjective()
    {
        // With no active objective, the coroutine ends at once and leaves the panel as it is.
        if (ReferenceEquals(mainObjectiveChain.activeObjective, null))
        {
            yield break;
        }
        yield return new WaitForSeconds(ShowDelay);
        objectivesInfo.SetActive(false);
    }

    void OnClaimClick()
    {
        if (mainObjectiveChain.activeObjective.IsComplete())
        {
            if (!ReferenceEquals(timerCoroutine, null))
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }
            currentRewards.Clear();
            // Snapshot of the objective's rewards, taken before the claim request is sent.
            currentRewards.AddRange(mainObjectiveChain.activeObjective.rewards);
            // The claim is made per chain id; errors go to the standard error panel and leave the
            // display unchanged.
            ObjectiveMessages.ClaimRewardForObjective(
                mainObjectiveChain.id,
                OnSuccessfulClaim,
                ErrorPanel.DoStandardError
            );
        }
    }
    // ------------ Delegates ------------ //

    void OnSuccessfulClaim(NetMsg.Response response)
    {
        // After the claim, if there is no active objective, the avatar button is hidden; otherwise
        // OnAvatarClick runs for the current objective.
        if (ReferenceEquals(mainObjectiveChain.activeObjective, null))
        {
            objectivesInfo.SetActive(false);
            avatarBtn.gameObject.SetActive(false);
        }
        else
        {
            objectivesInfo.SetActive(false);
            OnAvatarClick();
        }
        

        ServerData.Reward.EphemeralResponse data = new ServerData.Reward.EphemeralResponse();
        response.DeserializeInto(data);
        // Floaty texts use the rewards from the server response, not the earlier snapshot.
        List<ServerData.Reward> rewardsGiven = data.rewards;
        GameEventManager.Raise(new SpawnCollectEffectAtLocationEvent(rewardsGiven.ToArray(), CollectSpawnLocation.OBJECTIVES));
        StartCoroutine(DisplayRewardsSequentially(rewardsGiven));
    }

    private IEnumerator DisplayRewardsSequentially(List<ServerData.Reward> rewardsGiven)
    {
        for (int i = 0; i < rewardsGiven.Count; i++)
        {
            ServerData.Reward reward = rewardsGiven[i];
            // Zero-quantity rewards are skipped without the delay, so rewards with quantities 5, 0
            // and 2 produce two texts 0.66s apart.
            if (reward.Quantity == 0)
                continue;
            // For quantity 5, the text reads "+5 ", then the reward name, then " awarded!".
            SingletonMonoBehaviour<FloatyTextManager, DontCreateOnRequest>.instance.ShowUIText(new FloatyTextData(
            string.Format("+{0} {1} awarded!", reward.Quantity, reward.name),
            RewardFloatyTextTransform.position,
            2,
            new Vector3(0, 20, 0),
            TextStylerTWD.StyleType.NormalBody_Italic,
            new IFloatyTextEffect[]
            {
                new FloatyTextScaleEffect(Vector3.one, new Vector3(2, 2, 2)),
                new FloatyTextColorEffect(UIConfig.UIColor.PrimaryText, new Color(1, 1, 1, 0))
            }
            ));
            yield return new WaitForSeconds(RewardShowDelay);
        }
    }
}
