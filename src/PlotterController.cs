/// <summary>
/// Holds the state of the plot-building selector and mediates between PlotterView and the server.
/// ShowPlotSelections must run first: it stores the building manager, the owning building and the
/// plot, then fills and refreshes the view. SelectBuilding and HideSelector change the selection.
/// CanBuildSelected compares the number of existing buildings of the selected kind with the limit
/// taken from the owner's current level constraint. BuildPlot sends the mutate request, and on
/// success the popup layer closes and the selector resets.
/// </summary>
public class PlotterController 
{
	private PlotterView _view;
	private PlotInfo _plotInfo;
	private IBuildingManager _buildingManager;

	public ServerData.Buildings.IBuilding OwnerBuilding { get; private set; }
	public BuildingDesc SelectedBuilding { get; private set; }

	public bool CanBuildSelected { get {return HasSelection && GetBuildingCount() < GetBuildingLimit();}}
	public bool HasSelection { get {return SelectedBuilding != null;}}

	public PlotterController(PlotterView view)
	{
		_view = view;
	}

	public void ShowPlotSelections(IBuildingManager buildingManager, ServerData.Buildings.IBuilding ownerBuilding, Plattle plattle, PlotInfo plotInfo)
	{
		_buildingManager = buildingManager;
		OwnerBuilding = ownerBuilding;
		_plotInfo = plotInfo;
		_view.ShowSelections(plattle.ValidPlots);
		_view.UpdateDisplay();
	}

	public void SelectBuilding(string buildingSymbol)
	{
		SelectedBuilding = GameData.Instance.BuildingDescForSymbol(buildingSymbol);
		_view.UpdateDisplay();
	}

	public void BuildPlot() 
	{
		PlotMessages.Mutate(_plotInfo.OwnerId, _plotInfo.id, SelectedBuilding.symbol, OnPlotSuccess, ErrorPanel.DoStandardErrorUnlockUI);
	}

	public void HideSelector()
	{
		SelectedBuilding = null;
		_view.Hide();
	}

	public void OnPlotSuccess(NetMsg.Response response)
	{
		UIMgr.Instance.CloseLayer(UIConfig.LayerNames.Popup);
		HideSelector();
	}

	public int GetBuildingLimit()
	{
		return (int) (OwnerBuilding.CurrentDescLevel().GetConstraint (SelectedBuilding.symbol, -1));
	}

	public int GetBuildingCount()
	{
		return _buildingManager.NumberOfBuildings(SelectedBuilding.symbol);
	}
}
