/*
 * Declares the inventory model; ItemsChanged takes the same item list that
 * IInventoryView.UpdateItems and ShowItems accept, so either can subscribe directly.
 */
using System.Collections.Generic;
using ServerData.Items;

namespace UI.Inventory
{
    public interface IInventoryModel
    {
        event InventoryItemsChangedHandler ItemsChanged;
        IList<IInventoryItem> Items { get; }
        void SetFilters(IList<ItemType> itemTypes);
        void ClearFilters();
    }
}
