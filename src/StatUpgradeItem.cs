/*
 * Shows one building effect as a title, an icon and a current-to-next value pair, with a tooltip
 * that stays open while the row is pressed. Set builds the sprite name and both localization keys
 * from the effect symbol. For symbol "x" it loads sprite "s3_resources_x" and the keys
 * "BuildingEffect_x" and "BuildingEffectDesc_x".
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StatUpgradeItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public TextMeshProUGUI titleTxt;
	public TextMeshProUGUI valueTxt;
	public TextMeshProUGUI newValueTxt;
	public ItemDisplay upgradeItem;

	string symbol;
	string effectTitle;
	string effectDesc;

	public void Set(string effectSymbol, float currentValue, float nextValue)
	{
		symbol = effectSymbol;

		string SPRITE_NAME = string.Format("s3_resources_{0}", symbol);
		effectTitle = LanguageManager.Get(string.Format("BuildingEffect_{0}", symbol));
		effectDesc = LanguageManager.Get(string.Format("BuildingEffectDesc_{0}", symbol));

		upgradeItem.icon.ImageRef = new ImageRef(SPRITE_NAME, "s3_resources_info");
		upgradeItem.icon.LoadImage();

		titleTxt.text = effectTitle;
		// The embedded item display is made non-interactive and its quantity is hidden, leaving
		// only the icon.
		upgradeItem.selectBtn.myButton.interactable = false;
		upgradeItem.quantityGroup.SetActive(false);

		valueTxt.text = string.Format("{0}", currentValue);
		newValueTxt.text = string.Format("{0}", nextValue);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		Tooltip.instance.Show(effectTitle, effectDesc);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		Tooltip.instance.Hide();
	}
}
