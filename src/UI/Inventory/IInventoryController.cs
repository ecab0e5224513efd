/*
 * Declares the inventory controller, which shows or hides the view and sets or clears item type
 * filters.
 */
using System.Collections.Generic;
using ServerData.Items;

namespace UI.Inventory
{
    public interface IInventoryController
    {
        void SetFilters(IList<ItemType> itemTypes);
        void ShowView();
        void HideView();
        void ClearFilters();
    }
}
