/*
 * Fills one list row for an item an offer grants, showing its name, icon and an "xN" quantity.
 * These come from the attached reward when there is one, otherwise from the raw spec and count.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using TalreRia;

using VirtualList;

public class OfferObtainItemPrefab : ListItemPrefab, IViewFor<Obtain>
{
    public TMP_Text quantityText;

    public void Set(Obtain obtain)
    {
        ImageRef image = null;
        string name;
        if (obtain.reward != null)
        {
            image = obtain.reward.icon;
            name = obtain.reward.name;
            // A quantity of 1 or less shows no text, so 3 shows "x3" and a single item shows
            // nothing.
            quantityText.text = (obtain.reward.Quantity > 1) ? ("x" + obtain.reward.Quantity.ToString()) : (string.Empty);
        }
        else
        {
            name = obtain.spec;
            quantityText.text = (obtain.count > 1) ? ("x" + obtain.count.ToString()) : (string.Empty);
        }
        // Entries without a reward pass a null image to the base Set.
        Set(image, name, null, 0);
    }
}
