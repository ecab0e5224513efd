using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

/// <summary>
/// Panel that wil contain the Uncollected Survivors and lets the user know the Survivors they can acquire
/// </summary>
public class CouncilMemberRosterPanel : UIPanel, ISelectionHandler<ICouncil>
{
    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; }}

    /// <summary>
    /// Header text is resolved on Awake and again on every View so it follows the current language.
    /// </summary>
    private static readonly LanguageManager.Key HEADER_MANAGE = "CouncilPanelHeaderTitle";
    [Header("Survivor List Group elements")]
    public VirtualList.AbstractVirtualList councilMembersVirtualList;
    public TextMeshProUGUI headerTitleTxt;
    public TextMeshProUGUI councilOwnedTxt;

    /// <summary>
    /// A legacy list of SurvivorBase elements that we can sort. There is no way to sort an IEnumerable without a direct
    /// list, and this keeps us from creating one on the fly every time we are setting things up. 
    /// </summary>
    private List<SurvivorBase> legacySurvivorBaseList = new List<SurvivorBase>();
    
    private List<ICouncil> councilorList = new List<ICouncil>();

    private CouncilRosterDetailsComparer councilComparer = new CouncilRosterDetailsComparer();

    private Character chr; 
    
    /// <summary>
    /// Opens the council member roster
    /// </summary>
    public static void View()
    {
        var panel = UIMgr.Instance.FindPanel<CouncilMemberRosterPanel>();
        panel.headerTitleTxt.text = HEADER_MANAGE.Resolved;
        panel.Open();
    }

    public override void Awake()
    {
        base.Awake();
        
        EscapeButton.onClick.AddListener(Close);
        
        headerTitleTxt.text = HEADER_MANAGE.Resolved;

        chr = Character.Instance;
        unlockCouncil = false;
        
    }
    
    /// <summary>
    /// Occurs when this Panel activated. You could use this instead of implementing Awake,
    /// but there is a risk that an Awake for another class Could occur before the panel is 
    /// activated, leading to a race condition. It is best to manage your own dependencies. 
    /// </summary> 
    protected override void OnEnter()
    {
        base.OnEnter();
        // The owned count is written only on entry, so it is not updated by later CouncilChanged
        // events.
        councilOwnedTxt.text = $"{Character.Instance.OwnedCouncil().Count}/{Character.Instance.council.Count}";
        
        // If the character council changes, we will update the portraits
        Character.Instance.CouncilChanged += Populate;
        Populate();
    }

    protected override void OnExit()
    {
        base.OnExit();
        // We will no longer look out for changed events, we will refresh next time we load anyway
        Character.Instance.CouncilChanged -= Populate;
        // Clearing on exit drops row views so the next entry rebuilds from fresh data.
        councilMembersVirtualList.Clear();
    }

    private void Populate()
    {
        // Deferring to end of frame lets several change events in one frame each queue a rebuild
        // that runs after state settles.
        StartCoroutine(PopulateCouncilMembersDelayed());
    }
    
    private ICouncil lastSelectedCouncil;
    // true if a lock council missin triggered the CouncilDetailsPanel
    private bool unlockCouncil = false; 
    public void HandleSelection(ICouncil selected)
    {
        lastSelectedCouncil = selected;
        // Affordable and unowned means claim; the UI stays locked until the request succeeds or
        // the error handler unlocks it.
        if (selected.CanLevelUpOrClaim() && !selected.Owned())
        {
            UIMgr.Instance.IsUILocked = true;
            unlockCouncil = true;
            selected.Acquire(OnAcquireSuccess, ErrorPanel.DoStandardErrorUnlockUI);
        }
        else if (selected.Owned())
        {
            unlockCouncil = false;
            CouncilDetailsPanel.ShowDetails(selected);
        }
        else
        {
            var confirmPanel = 
                ConfirmationPopupPanel.Build()
                    .Title(string.Format(LanguageManager.Get("CouncilLocatedMessageTxt"),selected.Name()))
                    .Message(string.Format(LanguageManager.Get("CouncilLocatedMessageWarningTxt"),selected.Name()));

            // In god mode the cancel button becomes a cheat that grants the missing currency
            // instead of just dismissing.
            if (Character.Instance.GodMode)
            {
                confirmPanel.UseBigConfirm(false);
                confirmPanel.CancelText("Cheat?");
                confirmPanel.OnCancel(() =>
                {
                    GiveBooksCheat(selected);
                });
            }
            
            confirmPanel.Show();
        }
    }
    
    private void GiveBooksCheat(ICouncil councilor)
    {
        UIMgr.Instance.IsUILocked = true;
        var cost = councilor.NextPromotionCost;
        NetMsg.Get("admin/give")
            .OnSuccess(_=>UIMgr.Instance.IsUILocked = false)
            .OnError(ErrorPanel.DoStandardErrorUnlockUI)
            .Param("symbol", cost.Symbol)
            .Param("amount", cost.Amount - Character.Instance.GetResourcesForCost(cost))
            .Send();
    }

    private void OnAcquireSuccess(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        // Reads unlockCouncil before resetting it, so the details panel opens with the reveal
        // overlay only for a claim.
        CouncilDetailsPanel.ShowDetails(lastSelectedCouncil, unlockCouncil);
        unlockCouncil = false;
    }
    
    /// <summary>
    /// Best effort garbage free population of available council members.
    /// </summary>
    private void PopulateCouncilMembers()
    {
        councilorList.Clear();
        List<SurvivorBase> council = chr.council;
        for(int q = 0; q < council.Count; q++)
        {
            // Entries that are not Council are skipped and never listed.
            var asCouncil = council[q] as Council;
            if (asCouncil == null)
                continue;

            councilorList.Add(asCouncil);
        }
        
        // Sorting happens before the source is built so the list is centred on the first sorted
        // entry, index 0.
        councilorList.Sort(councilComparer);
        
        // This is here to support old legacy stuff 
        legacySurvivorBaseList.Clear();
        for (int i = 0; i < councilorList.Count; i++)
        {
            legacySurvivorBaseList.Add(councilorList[i] as SurvivorBase);
        }
        
        councilMembersVirtualList.SetSourceAndCenterOn(new VirtualList.SimpleSource<ICouncil, CouncilRosterDisplay>(councilorList), 0);
    }

    private System.Collections.IEnumerator PopulateCouncilMembersDelayed()
    {
        yield return Yielders.EndOfFrame;
        PopulateCouncilMembers();
    }
}
