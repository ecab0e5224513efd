/*
 * Shows information for a plot selector. With a building chosen, it shows that building's icon,
 * description and count against its limit. With nothing chosen, it shows a default description
 * with either a wellness image or a resources image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlotterBuildingDisplay : MonoBehaviour
{
	#region General Desript
	private Color defaltTextColor;
	public WebSprite image;
	public TMP_Text descriptionText;
	public TMP_Text avaliableText;
	public GameObject slottedImage;
	#endregion

	#region PlotInfo
	public GameObject wellnessImage;
	public GameObject resourcesImage;
	#endregion

	#region Wisteland Functions
	private void Awake()
	{
		// The colour is captured before Reset, so SetSelected can restore it after it has been
		// turned red.
		defaltTextColor = avaliableText.color;
		Reset();
	}

	public void SetSelected(BuildingDesc buildingDescription, int currentBuildings, int maxBuildings)
	{
		slottedImage.SetActive(true);
		resourcesImage.SetActive(false);
		wellnessImage.SetActive(false);
		image.ImageRef = buildingDescription.building_icon;
		descriptionText.text = buildingDescription.flavor_text;
		// The localized format receives the plural name, the current count and the maximum as
		// arguments 0 to 2.
		avaliableText.text = string.Format(LanguageManager.Get("AvailableBuildings"), buildingDescription.plural_name, currentBuildings, maxBuildings);

		// Red marks a reached limit. For example, 3 of 3 turns red, while 2 of 3 keeps the default
		// colour.
		if(currentBuildings < maxBuildings)
		{
			avaliableText.color = defaltTextColor;
		}
		else
		{
			avaliableText.color = Color.red;
		}
	}

	public void ShowPlotWellness()
	{
		Reset();
		resourcesImage.SetActive(false);
		wellnessImage.SetActive(true);
	}

	public void ShowPlotResources()
	{
		Reset();
		resourcesImage.SetActive(true);
		wellnessImage.SetActive(false);
	}

	/// <summary>
	/// Leaves the wellness and resources images alone. The Show methods set those after calling
	/// Reset.
	/// </summary>
	public void Reset()
	{
		descriptionText.text = LanguageManager.Get("EmptyPlotDefaultDescription");
		avaliableText.text = string.Empty;
		slottedImage.SetActive(false);
	}
	#endregion
}
