using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Represents each cell in the Council Story Panel. Also the Logic Implemented for the cells.
/// Includes the portrait, repertior, locked status, chapter deets, etc.
/// </summary>
public class CouncilStoryCell : MonoBehaviour, VirtualList.IViewFor<ICouncil>
{

    public WebSprite portrait;          //The council portrait
    public GameObject lockGroup;            //Locked object...
    public TextMeshProUGUI chapterTxt;  //Chapter name field..."Chapter 3"
    public GameObject rightContainer;   //Object that contains the StoryTitleTxt stuff and "Chapter X"
    public TextMeshProUGUI storyTitleTxt;   //"Survivor Name's Story"
    public GameObject progressGroup;    //Container that houses the progres bar and descrip text
    public TextMeshProUGUI descripTxt;  //Descrption Text
    public ProgressItem progressBar;    //Progress bar showing progress chapter completion
    public RectTransform chestItem;     //The red exclamation mark show the player that they have points to claim
    public GameObject completeGroup;        //Triggers when the player has completed their story
    public Button cellButton;               //The invisible selectable button for the cell
    public GameObject newSignGroup; //Unlockedness of the container

    private ICouncil councilTarget;     //Council currently being set.
    private IStory councilStory;        

    private void Awake()
    {
        chapterTxt.text = string.Empty;
        cellButton.onClick.AddListener(SelectCouncilor);         //Player clicks on something to trigger the DetailsPanel
    }

    private void OnDestroy()
    {
        cellButton.onClick.RemoveAllListeners();

    }

    /// <summary>
    /// This is called by the virtual list for each recycled cell. The story is cached here and may
    /// be null when the member has no story chain; it is read only after HasCouncilStoryChain has
    /// been checked.
    /// </summary>
    public void Set(ICouncil value)
    {
        councilTarget = value;
        councilStory = value.CouncilStory;
        UpdatePortrait();
        UpdateLayoutGroup();
   
    }

    private void SelectCouncilor()
    {
        var root = GetComponentInParent<ISelectionHandler<ICouncil>>();
        root.HandleSelection(councilTarget);
    }

    private void UpdatePortrait() //Sets the council protrait bb and the chestItem
    {

        portrait.ImageRef = councilTarget.Portrait();
        portrait.LoadImage();

        // The order of the checks matters. CurrentChapter is only reached once a story exists and
        // is not complete, and the marker means a finished chapter is waiting to be claimed.
        if (councilTarget.HasCouncilStoryChain() && !councilTarget.IsCouncilStoryChainComplete() && councilTarget.CouncilStory.CurrentChapter.IsComplete())
        {
            chestItem.gameObject.SetActive(true);         //If we need to claim points, turn on the icon


        }
        else
        {
            chestItem.gameObject.SetActive(false);

        }
    }

    private void UpdateLayoutGroup()
    {
        //Container that houses the main team: portrait, etc
        lockGroup.gameObject.SetActive(!councilTarget.Owned());          //if we OWN the council, this is not active

        //RightContainer - contains the StoryTitle, Chapterx, progressBalues
        UpdateRightContainer();

        //CompleteContainer - celebratory thumbsup
        completeGroup.gameObject.SetActive(councilTarget.HasCouncilStoryChain() && councilTarget.IsCouncilStoryChainComplete());
   
    }

    private void UpdateRightContainer()
    {
        bool hasCouncilStory = councilTarget.HasCouncilStoryChain();
        bool isStoryComplete = councilTarget.IsCouncilStoryChainComplete();
   
        storyTitleTxt.text = councilTarget.Name();

        // Only an unfinished story shows chapter details. An unread chapter shows the "new" sign
        // in place of the progress and the requirements.
        if (hasCouncilStory && !isStoryComplete) //IF we have a story but it is not complete--
        {
            UpdateProgressBar();
          
            descripTxt.text = councilStory.CurrentChapter.GetRequirementsDescription();
            chapterTxt.text = councilStory.CurrentChapter.Title;
            bool isRead = councilStory.CurrentChapter.IsRead();     //Unlocked?
            newSignGroup.SetActive(!isRead);

            progressGroup.SetActive(isRead);        //Displays the ongoing progress of completing the current chapter
            descripTxt.gameObject.SetActive(isRead);
            return;
        }

        // This is the fallback for both a completed story and no story at all. A completed story
        // shows an empty description. A member with no story shows the unavailable text.
        progressGroup.gameObject.SetActive(false);      //Gross workarounds
        chapterTxt.text = string.Empty;
        descripTxt.gameObject.SetActive(true);
        descripTxt.text = hasCouncilStory ? string.Empty : LanguageManager.Get("CouncilStoryUnavailableTxt");
        newSignGroup.SetActive(false);
        return;
    }

    private void UpdateProgressBar()
    {
        progressGroup.gameObject.SetActive(true);

        float percent = councilStory.CurrentChapter.GetCompletionPercentage();
        progressBar.SetProgressBarWithPerc(percent, false, true, 1.5f);
    }

}
