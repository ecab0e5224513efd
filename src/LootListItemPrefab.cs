/*
 * Shows one reward row: the icon, or a hidden image when the reward has none, the reward name, and
 * the quantity. The quantity is either signed or plain depending on useQuantitySign.
 */
using TMPro;
using UnityEngine;

public class LootListItemPrefab : MonoBehaviour
{
    public WebSprite image;
    public TextMeshProUGUI titleTxt;
    public TextMeshProUGUI valueTxt;

    public void Set(ServerData.Reward reward, bool useQuantitySign = true)
    {
        if (image != null)
        {
            if (reward.icon != null)
            {
                image.gameObject.SetActive(true);
                image.ImageRef = reward.icon;
            }
            else
            {
                image.gameObject.SetActive(false);
            }
        }

        if (titleTxt != null)
        {
            titleTxt.text = reward.name;
        }

        if (valueTxt != null)
        {
            if (useQuantitySign)
            {
                // The custom format has positive, negative and zero sections, so 5 gives "+5", -3
                // gives "-3" and 0 gives "0".
                valueTxt.text = reward.Quantity.ToString("+#;-#;0");
            }
            else
            {
                valueTxt.text = reward.Quantity.ToString();
            }
        }
    }
}
