/*
 * Declares the inventory view; its item-list methods match InventoryItemsChangedHandler, so they
 * can subscribe to inventory update events.
 */
using System.Collections.Generic;
using ServerData.Items;

namespace UI.Inventory
{
    public interface IInventoryView
    {
        void UpdateItems(IList<IInventoryItem> items);
        void ShowItems(IList<IInventoryItem> items);
        void Hide();
    }
}
