using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;


/// <summary>
/// Simple Panel that will display the member's of the council inside of a Virtual List
/// </summary>
public class CouncilRosterDisplay : MonoBehaviour, VirtualList.IViewFor<ICouncil>
{
    //NOTE: DisplayBackground has a material animation
    [Header("Static UI")]
    public Image displayBackground;

    public Button actionBtn;            //Invisible submit button
    public Image bgImg;                 //Background darkening image
    public TextMeshProUGUI nameTxt;     //Name Text Field
    public TextMeshProUGUI coversValueTxt;    //The covers field
    public WebSprite portraitImg;       //Portrait Image with the web sprite as well
    public UIMaterialFill rankFillImg;  //Rank fill border
    public UI.Survivors.SurvivorRarityDisplay rarityDisplay; //Rarity display/color change

    [Header("State Changing Items")]
    //ProgressBars and other things that change with state
    public ProgressItem progressBar;    //ProgressBar that shows when the Council is able to level up
    public GameObject levelObj;         //The level number
    public GameObject councilStoryObj;  //Inside Container that has the Council Story stuff
    public TextMeshProUGUI announcementTxt; //Announcements go in this field
    public TextMeshProUGUI descriptionTxt;  //Description that has Combat Council UnlockText or the Council Story desc
    public TextMeshProUGUI lvlTxt;      //Council Level Text... ie: "LVL 1"
    public GameObject levelUpReadyObj;  //Counterpart to LevelObj; replaces it when level up is ready
    public GameObject lockObject;       //Lock Icon object
    public Image storyCompleteImg;      //Story complete image... the green checkmark

    public WebSprite comic;             //Little web sprite icon that is in front of the Comic Title

    //Colors that help with clarity with each state.
    public Color DefaultColor;          //Default color of the animation container; sees no life
    public Color ActionableColor;       //Color for the Action button is clickable
    public Color LockedColor;           //Color for locked councilor

    public string materialFillProperty = "_SecondaryShapeFill";     //Fill property
    [Range(0f, 1f)]     //You can edit the fill on the prefab until it looks how you want
    public float fillAmount;

    private ICouncil council;           //The current council that is set

    private static readonly LanguageManager.Key _UNLOCK_INSTRUCTIONS_TEXT = "CouncilUnlockInstructionsTxt";
    private static readonly LanguageManager.Key _UNLOCK_TEXT = "CouncilUnlockTxt";
    private static readonly LanguageManager.Key _NEW_CHAPTER_UNREAD = "CouncilStoryNewUnread";
    private static readonly LanguageManager.Key _CHAPTER_COMPLETE_CLAIM = "ClaimActionTxt";
    private static readonly LanguageManager.Key _COUNCIL_MEMBER_LVL_TXT = "SurvivorBaseLevelTxt";
    private static readonly LanguageManager.Key _COUNCIL_MEMBER_LVL_MAXED_TXT = "SurvivorBaseLevelMaxedTxt";

    /// <summary>
    /// Each roster cell clones the background material here, so the shine and colour changes made
    /// through displayBackground.material affect only this cell. Without the clone, every cell
    /// sharing the prefab material would shine together.
    /// </summary>
    private void Awake()
    {
        actionBtn.onClick.AddListener(SelectCouncilMember);                    //Set the onClick Event
        //Make sure to create a new instance of the material so all the cells dont receive the same starting information
        var bg = new Material(displayBackground.material);
        displayBackground.material = bg;
    }

    private void OnDestroy()
    {
        actionBtn.onClick.RemoveAllListeners();

    }


    //Important method that is invoked from the Virtual List.
    //This will receive all of the information that will populate the UI
    public void Set(ICouncil value)
    {
        // Cells are recycled by the virtual list, so every element that any state turns on or off
        // must be set again on each call. Otherwise it keeps whatever the previous member left
        // behind.
        council = value;

        // Stop any pulse left from a previous member and return the cell to its starting scale.
        transform.DORewind();
        transform.DOKill();

        // Static elements run first and always switch the shine off. The locked and unlocked
        // branches below may then switch it back on.
        UpdateStaticElements();

        if (council.Owned())
        {
            UpdateUnlockedCouncilor();
        }
        else
        {
            UpdateLockedCouncilor();
        }
    }

    //These update methods will be called lots
    private void UpdateStaticElements()
    {
        ServerData.Commerce.ICommerceCost newGoal = council.ManualArchetype.MakeBalance();
        // At max rarity the goal is forced to 1. That keeps the fill division below defined and
        // shows a full border once the goal is met. Example: 3 covers towards a cost of 12 gives a
        // fill of 0.25.
        float amount = council.AtMaxRarity ? 1 : council.NextPromotionCost.Amount;
        string txt = council.AtMaxLevel ? _COUNCIL_MEMBER_LVL_MAXED_TXT.Resolved : _COUNCIL_MEMBER_LVL_TXT.Resolved;
        lvlTxt.text = string.Format(txt, council.Level);
        nameTxt.text = council.Name();
        coversValueTxt.text = council.AtMaxRarity ?
            LanguageManager.Get("CouncilMaxRarityTxt") : string.Format("{0}/{1}", newGoal.Amount, amount);

        portraitImg.ImageRef = council.Portrait();
        comic.ImageRef = council.ManualArchetype.icon;

        rarityDisplay.ShowRarity(council.Rarity(), council.Clazz());

        // The cast to float matters here. With 3 of 12 the fill is 0.25, not the 0 that integer
        // division would give. If the cost amount is 0 the fill becomes infinity or NaN.
        float f = newGoal.Amount / amount;
        rankFillImg.SetFill(f);

        ShineControl(false);
    }

    private void UpdateLockedCouncilor() //Shows and changes the view of the cell when this is a locked councilor
    {
        // For a locked member, "can level up or claim" means the player has enough to recruit
        // them. The cell then turns actionable instead of showing the lock.
        bool isClaimable = council.CanLevelUpOrClaim();

        displayBackground.color = isClaimable ? ActionableColor : LockedColor;

        if (!isClaimable)
        {
            lockObject.SetActive(true);
            rankFillImg.SetColor("_IconColor", Color.black);
        }
        else {

            rankFillImg.SetColor("_IconColor", Color.white);
            ShineControl(true);
        }

        descriptionTxt.gameObject.SetActive(!isClaimable);
        // This text is always filled in, even while it is hidden. The cost goes into the first
        // placeholder of the localized string.
        descriptionTxt.text = string.Format(_UNLOCK_INSTRUCTIONS_TEXT.Resolved, council.NextPromotionCost.Amount);

        announcementTxt.gameObject.SetActive(isClaimable);
        announcementTxt.text = _UNLOCK_TEXT.Resolved;

        levelObj.gameObject.SetActive(false);
        progressBar.gameObject.SetActive(false);
        levelUpReadyObj.gameObject.SetActive(false);
        councilStoryObj.gameObject.SetActive(false);

        // A locked member's portrait is tinted black as a silhouette. The unlocked branch sets it
        // back to white, which recycled cells need.
        portraitImg.ImageCom.color = Color.black;

        rarityDisplay.gameObject.SetActive(false);
    }

    private void UpdateUnlockedCouncilor()
    {
        bool hasCouncilStory = council.HasCouncilStoryChain();
        bool shouldDoShine = false;
        lockObject.SetActive(false);

        if (hasCouncilStory)    //Owns council and has the stories
        {
            IStory story = council.CouncilStory;
            bool IsStoryComplete = story.IsComplete();
            // A chapter only counts as waiting to be claimed while the whole story is still
            // unfinished. Once the story is complete, this stays false even if the current chapter
            // is complete.
            bool isChapterComplete = !IsStoryComplete && story.CurrentChapter.IsComplete();
            bool isChapterRead = story.CurrentChapter.IsRead();

            shouldDoShine = story.IsClaimable();
            announcementTxt.gameObject.SetActive(!isChapterRead || isChapterComplete);
            // An unread chapter takes priority over a claimable one. When neither holds, the
            // announcement is hidden and its text is cleared.
            announcementTxt.text = !isChapterRead ? _NEW_CHAPTER_UNREAD.Resolved : isChapterComplete ? _CHAPTER_COMPLETE_CLAIM.Resolved : string.Empty;

            councilStoryObj.gameObject.SetActive(hasCouncilStory && !IsStoryComplete);

            ShineControl(hasCouncilStory && !IsStoryComplete && !isChapterRead);

            progressBar.gameObject.SetActive(hasCouncilStory && !IsStoryComplete && isChapterRead);
            progressBar.SetProgressBarWithPerc(story.CurrentChapter.GetCompletionPercentage(), false, true, 1.5f);

            // This is an exact comparison with 100. The checkmark shows only when the completion
            // percentage reports exactly 100.
            storyCompleteImg.gameObject.SetActive(story.CurrentChapter.GetCompletionPercentage() == 100);

            descriptionTxt.gameObject.SetActive(isChapterRead && !isChapterComplete);
            descriptionTxt.text = !IsStoryComplete ? story.CurrentChapter.GetRequirementsDescription() : string.Empty;

            portraitImg.ImageCom.color = Color.white;
            rarityDisplay.gameObject.SetActive(true);
        }
        else
        {   //Has their council
            // This literal is not localized, and the announcement object's visibility is not set
            // in this branch.
            announcementTxt.text = "Coming Soon...";

            councilStoryObj.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
            descriptionTxt.gameObject.SetActive(false);
            portraitImg.ImageCom.color = Color.white;
            rarityDisplay.gameObject.SetActive(false);
        }

        // This runs in both story branches. A level-up or claim overrides the story shine and
        // forces the actionable background.
        bool canLevelUpOrClaim = council.CanLevelUpOrClaim();
        if (canLevelUpOrClaim)
        {
            levelUpReadyObj.SetActive(true);
            levelObj.SetActive(false);

            // The pulse loops forever (-1 loops, yoyo). Set stops any earlier pulse on this
            // transform before this point, so only one runs at a time.
            var seq = transform.DOScale(new Vector3(1.15f, 1.15f, 1f), .5f).SetLoops(-1, LoopType.Yoyo);
            DG.Tweening.DOTween.Play(seq);

            levelUpReadyObj.gameObject.SetActive(council.CanLevelUpOrClaim());
            ShineControl(canLevelUpOrClaim);
        }
        else {
            levelObj.gameObject.SetActive(true);        //Level icon
            levelUpReadyObj.SetActive(false);           //Green up arrow icon
        }

        rankFillImg.SetColor("_IconColor", Color.white);
        displayBackground.color = shouldDoShine || canLevelUpOrClaim ? ActionableColor : DefaultColor;
    }

    private void SelectCouncilMember()
    {
        // This finds the nearest ISelectionHandler among the parents, such as CouncilStoryPanel.
        // It fails if the cell is placed outside such a parent.
        var root = GetComponentInParent<ISelectionHandler<ICouncil>>();
        root.HandleSelection(council);
    }

    private void ShineControl(bool shineOn)
    {

        // The shine goes on and off by writing 1 or 0 to a shader float on this cell's cloned
        // material.
        if (shineOn)
            displayBackground.material.SetFloat("_ShineImpactPrimaryStroke", 1);
        else
            displayBackground.material.SetFloat("_ShineImpactPrimaryStroke", 0);

    }

}
