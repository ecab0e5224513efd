using System.Collections.Generic;
using ServerData.Items;

namespace UI.Inventory
{
    /// <summary>
    /// Event handler signal to trigger when the inventory contents have updated.
    /// Listener: The view for a particular inventory. 
    /// </summary>
    public delegate void InventoryItemsChangedHandler(IList<IInventoryItem> items);

    public interface IInventoryFilter
    {
        /// <summary>
        /// Uses the same handler type as the model's ItemsChanged, so the filtered list can be
        /// forwarded as is.
        /// </summary>
        event InventoryItemsChangedHandler InventoryUpdated;
        /// <summary>
        /// Holds the items that pass the current filters.
        /// </summary>
        IList<IInventoryItem> ActiveItems { get; }
        void SetFilters(IList<ItemType> itemTypeFilters);
        void ClearFilters();
    }
}
