/*
 * Holds the item types a category toggle filters by; InventoryPanel reads it when the toggle turns
 * on.
 */
using ServerData.Items;
using System.Collections.Generic;
using UI.Inventory;
using UnityEngine;

namespace UI.Inventory
{
public class InventoryToggleButton : MonoBehaviour
{
    public List<ItemType> ItemFilters = new List<ItemType>();
}
}
