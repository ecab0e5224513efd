/*
 * Shows the player's survivors in a virtual list, with an owned/maximum count and a recruit
 * button. Entering sets the header, subscribes Populate to survivor changes and populates at once.
 * Exiting unsubscribes and clears the list. Populate refreshes the count right away but rebuilds
 * the list at the end of the frame through a coroutine. Selecting an icon opens the details panel
 * with the full survivor list and the chosen index.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System;
using VirtualList;

public class SurvivorsRosterPanel : UIPanel, ISelectionHandler<SurvivorBase>
{
    static readonly LanguageManager.Key HEADER_MANAGE = "SurvivorPanelHeaderTitle";
    public override UIConfig.LayerNames Layer  { get { return UIConfig.LayerNames.Popup; } }

    [Header("Survivor List Group elements")]
    public VirtualList.AbstractVirtualList survivors;     //  Survivors Info
    public BuyButton recruitSurvivorsBtn;
    public TextMeshProUGUI currentSurvivorCountTxt;
    public TextMeshProUGUI headerTitleTxt;
    IBuildingManager buildingManager;
    
    public static void View()
    {
        SurvivorsRosterPanel ssPanel = UIMgr.Instance.FindPanel<SurvivorsRosterPanel>();
        ssPanel.headerTitleTxt.text = HEADER_MANAGE.Resolved;
        ssPanel.Open();
    }
    
    public override void Awake ()
    {
    	base.Awake();
        buildingManager = Character.Instance.BuildingManager;
    }

    void  Start ()
    {
        EscapeButton.onClick.AddListener(Close);

        // The button label is set once here, and clicks toggle RecruitPanel.
        recruitSurvivorsBtn.Set("Recruit\nSurvivors", null, false, OnRecruitClicked, null);

        SetupAllButtons();
    }
    
    public void SetupAllButtons()
    {
    }
    
    protected override void OnEnter()
    {
        headerTitleTxt.text = HEADER_MANAGE.Resolved;
        base.OnEnter();
        Character.Instance.SurvivorsChanged += Populate;    
        Populate();
    }
    
    protected override void OnExit()
    {
        base.OnExit();
        Character.Instance.SurvivorsChanged -= Populate;
        survivors.Clear();
    }
    
    private void Populate ()
    {
        UpdateSurvivorCountDisplay();
        recruitSurvivorsBtn.gameObject.SetActive(true);
        headerTitleTxt.text = HEADER_MANAGE.Resolved;
        StartCoroutine(PopulateSurvivorsAfterFrame());
    }

    /// <summary>
    /// Passes the live survivor list and this survivor's position in it. IndexOf returns -1 if the
    /// survivor is not in the list.
    /// </summary>
    public void HandleSelection(SurvivorBase survivor)
    {
        List<SurvivorBase> orderedSurvivors = Character.Instance.survivors;
        SurvivorsDetailsPanel.ShowDetails(survivor, false, orderedSurvivors, orderedSurvivors.IndexOf(survivor));
    }

    /// <summary>
    /// Recruiting is disabled at the cap. For example, 5 owned with a maximum of 5 disables the
    /// button component, while 4 of 5 leaves it enabled. Only the component is disabled, so the
    /// button stays visible.
    /// </summary>
    private void UpdateSurvivorCountDisplay()
    {
        var ownedSurvivorCount = Character.Instance.survivors.Count;
        var maxOwnedSurvivorCount = buildingManager.SurvivorManagement().MaxOwnedSurvivors;
		currentSurvivorCountTxt.text = LanguageManager.Get("SurvivorCount", ownedSurvivorCount, maxOwnedSurvivorCount);
		recruitSurvivorsBtn.enabled = ownedSurvivorCount < maxOwnedSurvivorCount;
    }

    private void PopulateSurvivors ()
    {
        ClearSimpleSources();
        List<SurvivorBase> survivorsList = Character.Instance.survivors;
        survivors.SetSource(new VirtualList.SimpleSource<SurvivorBase, SurvivorIconDisplay>(survivorsList));
    }

    private void ClearSimpleSources()
    {
        survivors.Clear();
    }

    private void OnRecruitClicked ()
    {
        UIMgr.Instance.TogglePanel(typeof(RecruitPanel));
    }
    
    /// <summary>
    /// Each Populate call starts its own coroutine, and each one rebuilds the list at the end of
    /// the frame.
    /// </summary>
    private System.Collections.IEnumerator PopulateSurvivorsAfterFrame()
    {
        yield return Yielders.EndOfFrame;
        PopulateSurvivors();
    }
}
