/*
 * Extends CostItem by writing the cost's name into the Name text before running the base display
 * logic.
 */
using UnityEngine;
using ServerData.Commerce;
using UI.Commerce;
using TMPro;

public class NamedCostItem : CostItem
{
    public TMP_Text Name;

    public override void Set(ICommerceCost cost, bool emphasizeDeficit = false)
    {
        Name.text = cost.Name;
        base.Set(cost, emphasizeDeficit);
    }
}
