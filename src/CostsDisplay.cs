/*
 * Rebuilds a cost row from a list of costs and answers whether the character can afford all of
 * them.
 */
using System.Collections.Generic;
using ServerData.Commerce;
using UnityEngine;

public class CostsDisplay : MonoBehaviour {
    public RectTransform costRoot;
    public CostItem costPrefab;

    protected IList<ICommerceCost> _costs;

    public void Set(IList<ICommerceCost> costs, bool emphasizeDeficit = false) {
        if (costRoot != null) {
            // Old items are cleared first and _costs is reset, so repeated calls never show a
            // previous list.
            costRoot.ClearChildren();
        }
        _costs = null;

        if (costs != null) {
            if (costRoot != null) {
                costRoot.gameObject.SetActive(true);
            }
            _costs = costs;
            // One CostItem is created per non-null entry; null entries are skipped in both display
            // and affordability.
            for (int i = 0; i < costs.Count; i++) {
                ICommerceCost cost = _costs[i];
                if (cost != null) {
                    CostItem item = (CostItem)Object.Instantiate(costPrefab);
                    item.transform.SetParent(costRoot, false);
                    item.Set(costs[i], emphasizeDeficit);
                }
            }
        } else if (costRoot != null) {
            costRoot.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// True when there are no costs, the list is empty, or it holds only nulls; it returns false at
    /// the first cost the character cannot afford.
    /// </summary>
    public virtual bool CharacterCanAfford {
        get {
            if (_costs != null) {
                for (int i = 0; i < _costs.Count; i++) {
                    ICommerceCost cost = _costs[i];
                    if (cost != null && !Character.Instance.CanAffordCost(cost)) {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
