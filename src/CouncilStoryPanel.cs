using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VirtualList;
using TMPro;


/// <summary>
/// Display of the Council Story Panel. Shows each of the councilor's progress on their story. This panel is within
/// the Council Hub Panel.
/// </summary>
public class CouncilStoryPanel : UIPanel, ISelectionHandler<ICouncil>
{
    [Header("UI Fields")]
    public TextMeshProUGUI headerTitleTxt;               //Title of the panel
    public AbstractVirtualList councilStoryCellList;        //The virtual list that houses all the cells
    private Character chr;      //Character.Instance. A reference to the player
    private static readonly LanguageManager.Key HEADER_NAME = "CouncilStoryHeaderTitle";
    /// <summary>
    /// The list is reused on every refresh, cleared and refilled, and then handed to the virtual
    /// list as its source.
    /// </summary>
    private List<ICouncil> councilorList = new List<ICouncil>();    //Cached of the list of councillors (fulfilling the VList requirement)
    private CouncilStoryComparer councilComparer = new CouncilStoryComparer();  //Used to compare and sort the council order

    public override UIConfig.LayerNames Layer
    {
        get { return UIConfig.LayerNames.Popup; }
    }

    public static void OpenPanel()
    {
        var panel = UIMgr.Instance.FindPanel<CouncilStoryPanel>();
        panel.Open();

    }

    public override void Awake()
    {
        base.Awake();
        headerTitleTxt.text = HEADER_NAME.Resolved;
        chr = Character.Instance;
        // Escape closes the panel. OnExit then drops the objective-chain subscription that OnEnter
        // added.
        EscapeButton.onClick.AddListener(Close);
    }

    protected override void OnDestroy()
    {
        EscapeButton.onClick.RemoveAllListeners();
        base.OnDestroy();
    }

    private void Subscribe()
    {
        Character.Instance.ObjectiveChainsChanged += UpdateCouncilStoryCells;
    }

    private void Unsubscribe()
    {
        Character.Instance.ObjectiveChainsChanged -= UpdateCouncilStoryCells;
    }

    /// <summary>
    /// The panel subscribes on every enter and refreshes at once. OnExit unsubscribes, so a second
    /// panel visit does not double the handler.
    /// </summary>
    protected override void OnEnter()
    {
        Subscribe();
        UpdateCouncilStoryCells();
    }
    
    private void UpdateCouncilStoryCells()
    {
        councilorList.Clear();
        var councils = chr.council;

        for (int i = 0; i < councils.Count; i++)
        {
            var item = councils[i];
            // Only concrete Council entries are listed. Any other ICouncil implementation in the
            // character's council is skipped.
            var council = item as Council;
            if (council == null)
                continue;
            councilorList.Add(council);
        }

        // Owned members come first, and then members are sorted by name. See CouncilStoryComparer.
        councilorList.Sort(councilComparer);

        councilStoryCellList.SetSource(new SimpleSource<ICouncil, CouncilStoryCell>(councilorList));
    }

    /// <summary>
    /// Every cell within the panel invokes this method when the player attempts to click the cell. We then do checks to see
    /// what the player is allowed to do with the Council Story -only when the player clicks. This is how we verify things!
    /// </summary>
    public void HandleSelection(ICouncil selectedCouncil)
    {

        if (!selectedCouncil.Owned())
        {  //Player selected someone they do not own
            ConfirmationPopupPanel.Builder builder = ConfirmationPopupPanel.Build()
        .ConfirmText(LanguageManager.Get("SharedConfirmTxt"))
        .TMessage("CouncilStoryUnavailableOwnedMessage")
        .UseBigConfirm(true)
        .Title(LanguageManager.Get("CouncilStoryUnavailableTitle"));
            builder.Show();
        }
        else if (!selectedCouncil.HasCouncilStoryChain())
        {                                        //Council Member does not have a chain/story
            ConfirmationPopupPanel.Builder builder = ConfirmationPopupPanel.Build()
       .ConfirmText(LanguageManager.Get("SharedConfirmTxt"))
       .TMessage("CouncilStoryUnavailableMessage").UseBigConfirm(true)
       .Title(LanguageManager.Get("CouncilStoryUnavailableTitle"));
            builder.Show();
        }
        else if (!selectedCouncil.IsCouncilStoryChainComplete())
        {                                        //Council Member has the Story and it is not complete yet

            IStory story = selectedCouncil.CouncilStory;
            // The flag is true only when the current chapter is both complete and read. It is
            // passed to StoryFlowPanel, with OpenPanel as the callback that reopens this list.
            bool read = story.CurrentChapter.IsComplete() && story.CurrentChapter.IsRead();
            StoryFlowPanel.Show(story, OpenPanel, null, read);
            // This panel closes once the story flow has been shown.
            Close();
        }
    }

    protected override void OnExit()
    {
        base.OnExit();
        Unsubscribe();
    }
}
