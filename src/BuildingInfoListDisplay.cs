/*
 * Fills one row of a building's level list with level text, benefit text and a stripe colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfoListDisplay : MonoBehaviour
{
	public TextMeshProUGUI levelTxt;
	public TextMeshProUGUI benefitTxt;
	public Image bgColor;

	public Color primaryColor;
	public Color secondaryColor;

	/// <summary>
	/// Any positive isOdd picks secondaryColor, and zero or a negative value picks primaryColor, so
	/// passing i%2 alternates the rows.
	/// </summary>
	public void Set(string level, string benefit, int isOdd)
	{
		levelTxt.text = level;
		benefitTxt.text = benefit;
		bgColor.color = isOdd > 0 ? secondaryColor : primaryColor;
	}
}
