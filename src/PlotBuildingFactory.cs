/*
 * Turns a building symbol into a pooled prefab instance through HidePool, with one
 * inspector-assigned prefab per supported symbol. Instances are taken back by detaching them from
 * their parent and recycling them to the pool. Plot calls CreateBuilding when a plot needs a new
 * building and RecyclePrefab when replacing one.
 */
using UnityEngine;
/// <summary>
/// Factory for spawning pooled plot building prefabs
/// </summary>
[CreateAssetMenu]
public class PlotBuildingFactory : ScriptableObject
{
    [Header("Empty Plot Building Prefab")]
    public GameObject EmptyPlotPrefab;

    [Space]
    [Header("Resource Production Plot Building Prefabs")]
    public GameObject FoodProductionPrefab;
    public GameObject ScrapProductionPrefab;
    public GameObject LumberProductionPrefab;
    public GameObject FuelProductionPrefab;

    [Space]
    [Header("Main Building Plot Building Prefabs")]
    public GameObject HospitalPlotPrefab;
    public GameObject TrainingGroundsPlotPrefab;
    
    /// <summary>
    /// Symbols must match exactly, including case; an unlisted symbol throws, so every symbol used
    /// on plots needs a case here.
    /// </summary>
    public GameObject CreateBuilding(string symbol)
    {
        HidePool hidePool = HidePool.instance;
        
        switch(symbol)
        {
            case "empty_plot":

                return hidePool.Spawn(EmptyPlotPrefab);
            case "scrap_production":

                return hidePool.Spawn(ScrapProductionPrefab);
            case "food_production":

                return hidePool.Spawn(FoodProductionPrefab);
            case "lumber_production":

                return hidePool.Spawn(LumberProductionPrefab);
            case "fuel_production":

                return hidePool.Spawn(FuelProductionPrefab);
            case "hospital":

                return hidePool.Spawn(HospitalPlotPrefab);
            case "training_grounds":

                return hidePool.Spawn(TrainingGroundsPlotPrefab);
            default:
            {
                throw new System.Exception(string.Format("An unrecognized building symbol of '{0}' was passed to PlotBuildingFactory for spawning pooled building prefabs.", symbol));
            }
        }
    }

    public void RecyclePrefab(GameObject building)
    {
        // Detached first, so the pooled object no longer follows or dies with the plot it left.
        building.transform.SetParent(null);

        HidePool.instance.Recycle(building);
    }

}
