/*
 * Fills a council member's detail view from a Council object and keeps it current. SetCouncil
 * writes the name, flavor, portrait, level progress, power, talents, comic progress, rarity,
 * status, train button, speed values and stat bars. It also subscribes to the member's Changed
 * event, so any change re-runs the whole fill through RefreshDisplay. ClearCouncilMember runs at
 * the start of each fill and on disable, dropping the previous subscription and the story toggle
 * listener. The story toggle opens popups or the story flow depending on ownership and story
 * progress.
 */
using System.Collections.Generic;
using UI.Survivors;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class CouncilDetailsDisplay : MonoBehaviour
{
    [Validation.Required(1, "CouncilDetailsDisplay needs a nameLabel", false, false)]
    public TMP_Text                       nameLabel;
    [Validation.Required(1, "CouncilDetailsDisplay needs a portrait", false, false)]
    public WebSprite                      portrait;
    [Validation.Required(1, "CouncilDetailsDisplay needs a powerDisplay", false, false)]
    public StatItem                       powerDisplay;
    [Validation.Required(1, "CouncilDetailsDisplay needs a marchSpeedDisplay", false, false)]
    public StatItem                       marchSpeedDisplay;
    [Validation.Required(1, "CouncilDetailsDisplay needs a gatherSpeedDisplay", false, false)]
    public StatItem                       gatherSpeedDisplay;
    [Validation.Required(1, "CouncilDetailsDisplay needs a xpDisplay", false, false)]
    public SurvivorLevelXPDisplay         xpDisplay;
    [Validation.Required(1, "CouncilDetailsDisplay needs a trainButton", false, false)]
    public SurvivorTrainButton            trainButton;
    [Validation.Required(1, "CouncilDetailsDisplay needs a councilFlavorTxt", false, false)]
    public TextMeshProUGUI                councilFlavorTxt;
    [Validation.Required(1, "CouncilDetailsDisplay needs a storyToggle", false, false)]
    public Toggle                         storyToggle; 
    [Validation.Required(1, "CouncilDetailsDisplay needs a talentDisplay", false, false)]
    public UI.Survivors.SurvivorTalentsDisplay talentDisplay;
    [Validation.Required(1, "CouncilDetailsDisplay needs a statusDisplay", false, false)]
    public UI.Survivors.SurvivorStatusDisplay statusDisplay;
    [Validation.Required(1, "CouncilDetailsDisplay needs a comicBookDisplay", false, false)]
    public CouncilComicProgressDisplay    comicBookDisplay;
    [Validation.Required(1, "CouncilDetailsDisplay needs a rarityDisplay", false, false)]
    public SurvivorRarityDisplay          rarityDisplay;
    [Validation.Required(1, "CouncilDetailsDisplay needs a StatBars", false, false)]
    public SurvivorStatBarDisplay[]       StatBars;

    public Image transitionShade; 
    public bool  showShade;
    public CouncilMemberUnlocked unlockPanel;

    /// <summary>
    /// Member currently shown; null after ClearCouncilMember. RefreshDisplay and OnStoryToggled
    /// read it, so they rely on SetCouncil having run.
    /// </summary>
    Council _councilMember;

    public void SetCouncil(Council councilMember)
    {
        // Unsubscribing the old member and removing all toggle listeners first keeps repeated
        // calls, including the refresh from Changed, from stacking duplicate handlers.
        ClearCouncilMember(); 

        _councilMember = councilMember;
        councilMember.Changed += RefreshDisplay;


        storyToggle.onValueChanged.AddListener(OnStoryToggled);

        councilFlavorTxt.text = councilMember.flavor;
        nameLabel.text = councilMember.name;

        
        portrait.ImageRef = councilMember.fullBodyPortrait.imageRef;

        xpDisplay.SetLevelProgress(councilMember.LevelProgress);

        StatEntry powerStat = councilMember.GetStat(SurvivorBase.Stat.Power);
        powerDisplay.SetWithEntry(powerStat);

        // A successful talent promotion refreshes this view through OnPromoted; failures go to the
        // standard error panel.
        talentDisplay.SetTalents(councilMember, OnPromoted, ErrorPanel.DoStandardError);

        comicBookDisplay.SetProgress(councilMember);

        // The rarity displays
        rarityDisplay.ShowRarity(councilMember.rarity, councilMember.clazz);

        // The status display
        statusDisplay.SetStatus(councilMember);

        // The train button
        trainButton.SetButton(councilMember);

        // Determine the secondary stats high value
        List<StatEntry> stats = councilMember.GetSecondaryStats();
        // Power, march speed and gather speed have their own displays and health is left out, so
        // only the remaining stats are appended for the bars.
        for (int i = 0; i < councilMember.stats.Count; i++)
        {
            var stat = councilMember.stats[i];
            if (stat.stat != SurvivorBase.Stat.Health &&
                stat.stat != SurvivorBase.Stat.Power &&
                stat.stat != SurvivorBase.Stat.MarchSpeed &&
                stat.stat != SurvivorBase.Stat.GatherSpeed)
            {
                stats.Add(stat);

            }
            
        }

        // highValue becomes the common scale passed to every bar, so bar lengths compare across
        // stats.
        int highValue = 0;
        for(int i = 0; i < stats.Count; i++)
        {
            if (stats[i].max > highValue)
            {
                highValue = stats[i].MaxWithSelfBonus;
            }
        } 

        StatEntry gatherSpeed = councilMember.GetStat(SurvivorBase.Stat.GatherSpeed);
        StatEntry marchSpeed = councilMember.GetStat(SurvivorBase.Stat.MarchSpeed);

        // Each speed item is filled only when it is assigned.
        if (gatherSpeedDisplay != null)
        {
            gatherSpeedDisplay.SetStatIconnameWithTypeValueStr(SurvivorBase.Stat.GatherSpeed, StatEntry.ToDisplayValueString(gatherSpeed));
        }

        if (marchSpeedDisplay != null)
        {
            marchSpeedDisplay.SetStatIconnameWithTypeValueStr(SurvivorBase.Stat.MarchSpeed, StatEntry.ToDisplayValueString(marchSpeed));
        }

        // The stat bars

        for (int i = 0; i < StatBars.Length; i++)
        {

            // Bars pair with stats by index; extra bars are hidden and null slots are skipped.
            // With five bars and three stats, bars 0 to 2 are shown and bars 3 and 4 are hidden.
            SurvivorStatBarDisplay curstat = StatBars[i];

            if (curstat != null)
            {
                if (i < stats.Count)
                {
                    StatBars[i].gameObject.SetActive(true);
                    StatBars[i].SetStat(stats[i], highValue);
                }
                else
                {
                    StatBars[i].gameObject.SetActive(false);
                }

            }

        }
        
    }

    private void OnDetailsToggled(bool isDetailsToggled)
    {
        if (isDetailsToggled)
        {
            RefreshDisplay();
        }
    }
    
    /// <summary>
    /// Reacts only to the toggle turning on. Checks run in order: an unowned member gets an
    /// unavailable popup, an owned member without a story chain gets a note popup, and an
    /// incomplete chain opens the story flow. A completed chain does nothing.
    /// </summary>
    private void OnStoryToggled(bool isStoryToggled)
    {
        if (!isStoryToggled)
        {
            return;
        }

        if (!_councilMember.Owned())
        {
            ConfirmationPopupPanel.Builder unlockCouncilPanel = ConfirmationPopupPanel.Build()
                .ConfirmText(LanguageManager.Get("SharedConfirmTxt"))
                .TMessage("CouncilStoryUnavailableOwnedMessage")
                .UseBigConfirm(true)
                .Title(LanguageManager.Get("CouncilStoryUnavailableTitle"));

            unlockCouncilPanel.Show();
        }
        else if (!_councilMember.HasCouncilStoryChain())
        {
            ConfirmationPopupPanel.Builder notePanel = ConfirmationPopupPanel.Build()
                .ConfirmText(LanguageManager.Get("SharedConfirmTxt"))
                .TMessage("CouncilStoryUnavailableMessage")
                .UseBigConfirm(true)
                .Title(LanguageManager.Get("CouncilStoryUnavailableTitle"));

            notePanel.Show();
        }
        else if (!_councilMember.IsCouncilStoryChainComplete())
        {
            IStory councilStory = _councilMember.CouncilStory;

            // readUnlock is true only when the current chapter is both complete and read; it is
            // passed on to the story flow.
            bool readUnlock = (councilStory.CurrentChapter.IsComplete() && councilStory.CurrentChapter.IsRead()) ? true : false;

            StoryFlowPanel.Show(councilStory, CouncilMemberRosterPanel.View, _councilMember, readUnlock);
           

            // The details panel is closed once the story flow is open, so the story takes over the
            // screen.
            UIMgr.Instance.FindPanel(typeof(CouncilDetailsPanel)).Close();
        }
    }

    #region color game temper mecanim temp
    /// <summary>
    /// Copies the shade's material before setting _ClipAmount, so the change applies to this
    /// image's own material rather than to a shared asset. _ClipAmount is set to 1 when turning on
    /// and 0 when turning off.
    /// </summary>
    public void ShadeInit(bool turnOn)
    {
        Material mat = new Material(transitionShade.material);

        print(turnOn);
        showShade = turnOn;
        if (turnOn)
        {
            mat.SetFloat("_ClipAmount", 1);
        }
        else
        {
            mat.SetFloat("_ClipAmount", 0);
        }
        transitionShade.material = mat;
    }
    #endregion

    #region Handlin Events and Updates
    /// <summary>
    /// Re-runs the full fill for the same member. SetCouncil clears and re-subscribes, so there is
    /// still one Changed handler afterwards.
    /// </summary>
    void RefreshDisplay()
    {
        SetCouncil(_councilMember);
    }


    void OnPromoted(NetMsg.Response response)
    {
        RefreshDisplay();
    }

    void OnDisable()
    {
        // Remove the event to prevent a ton of requests
        ClearCouncilMember(); 
    }
    #endregion

    /// <summary>
    /// Works with no member set: the toggle listeners are removed either way, and the unsubscribe
    /// runs only when a member exists.
    /// </summary>
    void ClearCouncilMember()
    {
        storyToggle.onValueChanged.RemoveAllListeners();
        if (_councilMember != null)
        {
            _councilMember.Changed -= RefreshDisplay;
            _councilMember = null;
        }
    }
}
