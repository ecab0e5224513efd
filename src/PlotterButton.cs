/*
 * A button for one building choice in the plotter. Clicking it forwards the building's symbol to
 * PlotterView.SelectBuilding.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlotterButton : MonoBehaviour
{
	public WebSprite icon;
	public TMP_Text nameLabel;
	public Button button;


	public void SetBuilding(PlotterView view, BuildingDesc buildingDescription)
	{
		nameLabel.text = buildingDescription.name;
		icon.ImageRef = buildingDescription.building_icon;
		// Old listeners are cleared first. Otherwise a reused button would select several
		// buildings on one click.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => 
		{
			view.SelectBuilding(buildingDescription.symbol);
		});
	}
}
