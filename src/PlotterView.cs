/*
 * Draws the plot selector: one pooled button per valid building symbol, plus a construction
 * display. It routes button clicks and the confirm button to PlotterController. Controller must be
 * assigned before ShowSelections, UpdateDisplay or confirm is used. Confirm builds only when the
 * selection is under its limit and a builder is free. Otherwise it floats a red message over the
 * button list.
 */
using UnityEngine;
using UnityEngine.UI;
using UI.FloatyText;

public class PlotterView : MonoBehaviour 
{
	public PlotterController Controller {get;set;}

	public Button confirmButton;
	public PlotterBuildingDisplay constructionDisplay;
	public PlotterButton plotButtonPrefab;
	public RectTransform plotButtonRoot;

	private void Awake() 
	{
		confirmButton.onClick.AddListener(ConfimSelection);
	}

	private void OnDestroy() 
	{
		// Removes the listener that Awake added.
		confirmButton.onClick.RemoveListener(ConfimSelection);
	}

	public void ShowSelections(string[] selectableBuildings)
	{
		for(int i = 0; i < selectableBuildings.Length; ++i)
		{
			PlotterButton plotterButton = DisablePool.instance.SpawnOnParent<PlotterButton>(plotButtonPrefab, plotButtonRoot);
			plotterButton.SetBuilding(this, GameData.Instance.BuildingDescForSymbol(selectableBuildings[i]));
		}
	}

	public void Hide() {
		constructionDisplay.Reset();
		// Returns the spawned buttons to the pool, so the next ShowSelections starts from an empty
		// list.
		DisablePool.instance.RecycleAllChildren(plotButtonRoot);
	}

	public void SelectBuilding(string buildingSymbol) 
	{
		Controller.SelectBuilding(buildingSymbol);
	}

	public void UpdateDisplay() 
	{
		// A selection shows building details first. Without one, an RV owner shows plot wellness
		// and any other owner shows plot resources.
		if(Controller.HasSelection)
		{
			constructionDisplay.SetSelected(Controller.SelectedBuilding, Controller.GetBuildingCount(), Controller.GetBuildingLimit());
		}
		else if(Controller.OwnerBuilding.Type() == ServerData.Buildings.BuildingType.RV)
		{
			constructionDisplay.ShowPlotWellness();
		}
		else
		{
			constructionDisplay.ShowPlotResources();
		}
	}

	private void ConfimSelection()
	{
		// The limit is checked before builders, so a building at capacity reports capacity even
		// when no builder is free.
		if(Controller.CanBuildSelected)
		{
			if(Character.Instance.HasFreeBuilder())
			{
				Controller.BuildPlot();
			}
			else
			{
				ShowCannotBuildFloatyText(LanguageManager.Get("FloatyNoFreeBuilders"));
			}
		}
		else if(Controller.HasSelection)
		{
			ShowCannotBuildFloatyText(string.Format("Max Capacity Reached\nfor {0}", Controller.SelectedBuilding.name));
		}
		else
		{
			ShowCannotBuildFloatyText("Select a building to construct!");
		}		
	}

	private void ShowCannotBuildFloatyText(string text)
	{
		// The text starts at the button list with a vertical offset of 20. It scales from 1 to 2
		// and fades from red to fully transparent red.
		FloatyTextManager.instance.ShowUIText(
			new FloatyTextData(text, 
				plotButtonRoot.transform.position, 0f, new Vector3(0, 20, 0), 
				TextStylerTWD.StyleType.LargeBody, 
				new IFloatyTextEffect[]{
					new FloatyTextScaleEffect(Vector3.one, new Vector3(2.0f, 2.0f,2.0f)),
					new FloatyTextColorEffect(Color.red, new Color(1.0f, 0.0f, 0f, 0.0f))
		}));
		
	}
}
