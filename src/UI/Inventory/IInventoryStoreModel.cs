/*
 * Declares a store controller that shows the store, filtered by item types or not, and hides it,
 * and a store model that lists archetypes, all or by type.
 */
using ServerData.Items;
using System.Collections.Generic;

namespace UI.Inventory
{
    public interface IInventoryStoreController
    {
        void ShowView(IList<ItemType> itemTypes);
        void ShowView();
        void HideView();
    }

    public interface IInventoryStoreModel
    {
        IList<ItemArchetype> Items { get; }
        IList<ItemArchetype> GetItemsByTypes(IList<ItemType> itemTypes);
    }
}
