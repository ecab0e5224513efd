/*
 * Ties one scene building to its server data. InitializeBuilding looks the building up by symbol,
 * and SetBuilding pushes it through UpdateDisplay to the button, the optional UI display,
 * particles and scaffolding. Awake subscribes to BaseUIPanel's static selection events and
 * OnDestroy removes the same handlers. Each event is forwarded to the display and the button,
 * which decide whether it concerns their building.
 */
using ServerData.Buildings;
using UnityEngine;

public class BuildingController : MonoBehaviour
{
    [Header("Prefab Hookup")]
    public string buildingSymbol;

    public BuildingButton button;

    public BuildingStateParticlePlayer particlePlayer;

    public BuildingScaffoldingController scaffoldingController;

    public BuildingUIDisplay buildingUIDisplay;

    [Header("Building UI Prefab Settings")]
    [Space]
    public bool DoesCreateBuildingUI;

    public GameObject BuildingUIPrefab;

    public IBuilding Building
    {
        get;
        private set;
    }

    private void Awake()
    {
        BaseUIPanel.OnBuildingSelected += OnBuildingSelected;
        BaseUIPanel.OnBuildingDeselected += OnBuildingDeselected;

        // When set, a new display is created here and replaces any assigned in the inspector;
        // SetParent with false keeps its prefab local transform.
        if (DoesCreateBuildingUI)
        {
            buildingUIDisplay = ((GameObject)Instantiate(BuildingUIPrefab)).GetComponent<BuildingUIDisplay>();
            buildingUIDisplay.transform.SetParent(this.transform, false);
        }
    }

    private void OnDestroy()
    {
        BaseUIPanel.OnBuildingSelected -= OnBuildingSelected;
        BaseUIPanel.OnBuildingDeselected -= OnBuildingDeselected;
    }

    public void InitializeBuilding(IBuildingManager buildingManager)
    {
        IBuilding building = null;

        // If the manager does not know the symbol, nothing is set.
        if (buildingManager.TryGetBuilding(buildingSymbol, ref building))
        {
            SetBuilding(building);
        }
    }

    public void SetBuilding(IBuilding building)
    {
        Building = building;
        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        // Expects Building to be set; the state lookup below dereferences it.
        button.SetBuilding(Building);

        if (object.ReferenceEquals(buildingUIDisplay, null) == false)
        {
            buildingUIDisplay.Set(Building);
            buildingUIDisplay.UpdateDisplay();
        }

        ShowState(Building.GetBuildingState());
    }

    /// <summary>
    /// Either effect component may be left unassigned.
    /// </summary>
    public void ShowState(BuildingState state)
    {
        if (particlePlayer != null)
        {
            particlePlayer.PlayStateParticles(state);
        }

        if (scaffoldingController != null)
        {
            scaffoldingController.SetState(state);
        }
    }

    private void OnBuildingSelected(IBuilding theBuilding)
    {
        if (object.ReferenceEquals(buildingUIDisplay, null) == false)
        {
            buildingUIDisplay.OnBuildingSelected(theBuilding);
        }

        button.OnBuildingSelected(theBuilding);
    }

    private void OnBuildingDeselected()
    {
        if (object.ReferenceEquals(buildingUIDisplay, null) == false)
        {
            buildingUIDisplay.OnBuildingDeselected();
        }

        button.OnBuildingDeselected();
    }

    public Vector3 GetGoToPosition()
    {
        return transform.position + BlueprintBase.instance.cameraGoToOffset;
    }
}
