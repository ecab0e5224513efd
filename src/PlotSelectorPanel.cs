/*
 * Shows plot choices for a building. The static Open finds the panel instance and passes the
 * owner, building and plot info on. OpenSelector opens the panel first and then has the plotter
 * controller show selections from the owner's Plattle. Exiting hides them again.
 */
using TMPro;
using UnityEngine;
using ServerData.Buildings;

public class PlotSelectorPanel : UIPanel
{
    public override UIConfig.LayerNames Layer
    {
        get { return UIConfig.LayerNames.Popup; }
    }

    /// <summary>
    /// Assigned from outside this class; it must be set before OpenSelector or OnExit run.
    /// </summary>
    public PlotterController plotterController { get; set; }

    public static void Open(IPlattleOwner plattleOwner, IBuilding ownerBuilding, PlotInfo plotInfo) {
        PlotSelectorPanel plotSelectorPanel = UIMgr.Instance.FindPanel<PlotSelectorPanel>();
        plotSelectorPanel.OpenSelector(plattleOwner, ownerBuilding, plotInfo);
    }

    public void OpenSelector(IPlattleOwner plattleOwner, IBuilding ownerBuilding, PlotInfo plotInfo) {
        Open();
        plotterController.ShowPlotSelections(Character.Instance.BuildingManager, ownerBuilding, plattleOwner.Plattle, plotInfo);
    }
    
    public override void Awake() {
        base.Awake();
        EscapeButton.onClick.AddListener(Close);
    }

    protected override void OnExit() {
        plotterController.HideSelector();
        base.OnExit();
    }
}
