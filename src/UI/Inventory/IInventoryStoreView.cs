/*
 * Declares the store view, which shows or updates a list of item archetypes and hides.
 */
using ServerData.Items;
using System.Collections.Generic;

namespace UI.Inventory
{
    public interface IInventoryStoreView
    {
        void UpdateItems(IList<ItemArchetype> items);
        void ShowItems(IList<ItemArchetype> items);
        void Hide();
    }
}
