/*
 * Extends the building button for buildings that own a grid of plots. After the usual level
 * visuals, if the building is an IPlattleOwner, it walks every shelf and plot, fetches each plot's
 * info by shelf and plot index, and hands it with the shared factory to the Plot.
 * TryGetBuildingPosition searches the same grid for a given building.
 */
using ServerData.Buildings;
using UnityEngine;

public class PlattleOwnerBuildingButton : BuildingButton
{
    public PlotBuildingFactory buildingFactory;

    public PlotShelf[] shelves;

    private IPlattleOwner _plattleOwner;

    /// <summary>
    /// Matches by building Id and returns the first hit in shelf-then-plot order; coord stays zero
    /// when nothing matches. Plots without a spawned controller are skipped.
    /// </summary>
    public bool TryGetBuildingPosition(IBuilding building, out Vector3 coord)
    {
        coord = Vector3.zero;

        for (int i = 0; i < shelves.Length; i++)
        {
            for (int j = 0; j < shelves[i].Plots.Length; j++)
            {
                if (shelves[i].Plots[j].plotBaseButton == null)
                    continue;

                if (shelves[i].Plots[j].plotBaseButton.Building.Id() == building.Id())
                {
                    coord = shelves[i].Plots[j].plotBaseButton.GetGoToPosition();
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Repeats the base refresh, then updates plots only for plattle owners.
    /// </summary>
    public override void SetBuilding(IBuilding building)
    {
        Building = building;
        SetVisualFromLevel(Building.Level(), _isSelected);

        _plattleOwner = Building as IPlattleOwner;

        if (_plattleOwner == null)
        {
            return;
        }
        
        UpdatePlots();
    }

    private void UpdatePlots()
    {
        
        for (int shelf=0; shelf < shelves.Length; shelf++)
        {
            for (int subshelf = 0; subshelf < shelves[shelf].Plots.Length; subshelf++)
            {
                // get the plot info based on the shelf and subshelf coords
                var plotInfo = _plattleOwner.Plattle.GetPlotInfo(shelves[shelf].index, shelves[shelf].Plots[subshelf].index);
                
                // Each plot decides whether to refresh or replace its building.
                shelves[shelf].Plots[subshelf].SetPlotInfo(buildingFactory, plotInfo);

            }
        }
    }

}
