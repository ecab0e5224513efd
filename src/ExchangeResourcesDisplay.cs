/*
 * Shows an exchange as two cost entries, one for input and one for output, with no deficit
 * highlighting.
 */
using ServerData.Commerce;
using UnityEngine;

public class ExchangeResourcesDisplay : MonoBehaviour {
    public CostItem InputCostDisplay;
    public CostItem OutputCostDisplay;

    public void SetCosts(ICommerceCost inputCost, ICommerceCost outputCost) {
        InputCostDisplay.Set(inputCost);
        OutputCostDisplay.Set(outputCost);
    }
}
