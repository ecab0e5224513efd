/*
 * Reads direct purchase item archetypes from the cache on every request and stores no result
 * itself.
 */
using ServerData.Items;
using System.Collections.Generic;

namespace UI.Inventory
{
public class InventoryStoreModel : IInventoryStoreModel
{
    public IList<ItemArchetype> Items { get { return ItemCache.GetDirectPurchaseArchetypes(ItemType.Invalid); } }

    private ItemArchetypeCache ItemCache { get; set; }

    public InventoryStoreModel(ItemArchetypeCache itemCache)
    {
        ItemCache = itemCache;
    }

    public IList<ItemArchetype> GetItemsByTypes(IList<ItemType> itemTypes)
    {
        return ItemCache.GetDirectPurchaseArchetypes(itemTypes);
    }
}
}
