using ServerData.Map;
using ServerData.Items;
using UnityEngine;
using DG.Tweening;
using ServerData.Map.Nodes;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Popup that toggles map layers on the world camera's culling mask, one toggle per layer.
/// </summary>
public class FilterPanel : UIPanel
{
	public Toggle foodToggle;
	public Toggle salvageToggle;
	public Toggle lumberToggle;
	public Toggle fuelToggle;
	public Toggle baseToggle;
	public Toggle landmarkToggle;
	
	private Camera worldUICamera;

	public override UIConfig.LayerNames Layer
	{
		get { return UIConfig.LayerNames.Popup; }
	}

	// Use this for initialization
	//Append listeners, globally (not protected virtual because this is a once in a game lifetime event).
	private void Start()
	{
		EscapeButton.onClick.AddListener(Close);
		if(MapCamera.Instance != null)
		{
			this.worldUICamera = MapCamera.Instance.worldCam;
		}
		// The toggle value is ignored: each change flips the layer bit, so toggle state and mask
		// stay in step only if both start matched.
		foodToggle.onValueChanged.AddListener((bool _ignoredToggleValue) => ToggleFilters("ui_world_food"));
		salvageToggle.onValueChanged.AddListener((bool _ignoredToggleValue) => ToggleFilters("ui_world_salvage"));
		lumberToggle.onValueChanged.AddListener((bool _ignoredToggleValue) => ToggleFilters("ui_world_lumber"));
		fuelToggle.onValueChanged.AddListener(( bool _ignoredToggleValue) => ToggleFilters("ui_world_fuel"));
		baseToggle.onValueChanged.AddListener((bool _ignoredToggleValue) => ToggleFilters("ui_world_players"));
		landmarkToggle.onValueChanged.AddListener((bool _ignoredToggleValue) => ToggleFilters("ui_world_landmark"));
	}

	/// <summary>
	/// Picks the camera up again after OnExit cleared it, or when the map camera was replaced.
	/// </summary>
	protected override void OnEnter()
	{
		//This can happen if the user switches worlds.  ONLY case I know of where the camera would get reset.
		if(worldUICamera == null  && MapCamera.Instance != null)
		{
			this.worldUICamera = MapCamera.Instance.worldCam;
		}

		base.OnEnter();
	}
	
	protected override void OnExit()
	{
		worldUICamera = null;
		
		base.OnExit();
	}

	private void ToggleFilters(string layerName)
	{
		// XOR flips one layer bit per call. If the layer name is unknown, NameToLayer returns -1
		// and the shift uses only the low five bits of -1, so bit 31 is flipped instead.
		worldUICamera.cullingMask ^= 1 << LayerMask.NameToLayer(layerName);
	}
}
