/*
 * Shows one inventory item as an icon and a formatted quantity, hiding the quantity badge when the
 * item holds one or fewer.
 */
using ServerData.Items;
using TMPro;
using UI.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Inventory
{
    public class InventoryItemDisplay : MonoBehaviour
    {
        public WebSprite Icon;
        public Button Button;

        public TMP_Text QuantityTxt;
        public GameObject QuantityGroup;

        private IInventoryItem Item { get; set; }


        public void SetItem(IInventoryItem item)
        {
            // Must be set before SetQuantity, whose visibility check reads Item.Quantity rather
            // than its argument.
            Item = item;

            Icon.ImageRef = item.Icon;
            SetQuantity(item.Quantity);
        }

        private void SetQuantity(int quantity)
        {
            QuantityTxt.text = ValueFormattingUtility.ItemValueToString(quantity);

            if(Item.Quantity <= 1)
            {
                QuantityGroup.SetActive(false);
            }
            else
            {
                QuantityGroup.SetActive(true);
            }
        }
    }
}
