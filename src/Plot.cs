/*
 * Holds the building shown on one plot slot. For an Unlocked or Filled plot, SetPlotInfo either
 * refreshes the existing controller when it already shows the same building, or recycles the old
 * instance to the pool and spawns a new prefab by symbol under plotLocation. A Locked plot keeps
 * whatever it has. The factory must be set before any spawn.
 */
using ServerData.Buildings;
using UnityEngine;

public class Plot : MonoBehaviour
{
    /// <summary>
    /// Position inside the shelf, passed to GetPlotInfo; the inspector limits it to 0–5.
    /// </summary>
    [Range(0, 5)]
    public int index;

    public Transform plotLocation;

    /// <summary>
    /// Null until the first spawn.
    /// </summary>
    public BuildingController plotBaseButton {get; private set;}

    private PlotInfo _info;
    private PlotBuildingFactory _plotBuildingFactory;
    private GameObject _currentBuilding;

    public void SetPlotInfo(PlotBuildingFactory buildingFactory, PlotInfo info)
    {
        _info = info;
        // Stored before the update, because spawning and recycling use it.
        SetPlotFactory(buildingFactory);
        UpdateResourcePlot(_info);
    }

    public void SetPlotFactory(PlotBuildingFactory buildingFactory)
    {
        _plotBuildingFactory = buildingFactory;
    }

    /// <summary>
    /// Builds the resource plot.
    /// </summary>
    /// <param name="plotInfo">Plot info holding the plot state and its building</param>
    private void UpdateResourcePlot(PlotInfo plotInfo)
    {
        IBuilding plotBuilding = plotInfo.GetPlotBuilding();

        switch (plotInfo.PlotState)
        {
            case PlotInfo.State.Unlocked:
            case PlotInfo.State.Filled:
                // The same Id and the same description id mean the same building, so only its data
                // is refreshed; anything else replaces the prefab.
                if (plotBaseButton != null &&
                    plotBaseButton.button.Building.Id() == plotBuilding.Id() &&
                    plotBaseButton.button.Building.Desc().id == plotBuilding.Desc().id)
                {
                    plotBaseButton.SetBuilding(plotBuilding);
                    plotBaseButton.UpdateDisplay();
                }
                else
                {
                    if (_currentBuilding != null)
                    {
                        if (plotBaseButton != null)
                        {
                            // The scaffold lives in BlueprintBase_Scaffolding, not in the
                            // building, so it is released before the prefab returns to the pool.
                            plotBaseButton.scaffoldingController.RemoveScaffold();
                        }
                        _plotBuildingFactory.RecyclePrefab(_currentBuilding);
                    }
                    plotBaseButton = CreateAndParentBuilding(plotBuilding.Symbol(), plotLocation);
                    plotBaseButton.SetBuilding(plotBuilding);
                }
                break;

            case PlotInfo.State.Locked:
                break;

        }
    }

    public BuildingController CreateAndParentBuilding(string symbol, Transform parent)
    {
        AssignCurrentBuilding(_plotBuildingFactory.CreateBuilding(symbol));
        ParentCurrentBuilding(parent);
        return _currentBuilding.GetComponent<BuildingController>();
    }

    public void ParentCurrentBuilding(Transform parent)
    {
        // With false, the prefab's local rotation and scale are kept; position is then zeroed to
        // sit on the parent.
        _currentBuilding.transform.SetParent(parent, false);
        _currentBuilding.transform.localPosition = Vector3.zero;
    }

    public void AssignCurrentBuilding(GameObject bldg)
    {
        _currentBuilding = bldg;
    }

    public GameObject GetCurrentBuilding()
    {
        return _currentBuilding;
    }

    /// <summary>
    /// Destroys the instance outright instead of returning it to the factory pool.
    /// </summary>
    public void RecycleCurrentBuilding()
    {
        if (_currentBuilding != null)
        {
            _currentBuilding.transform.SetParent(null);
            DestroyImmediate(_currentBuilding);
        }
    }
}
