/*
 * Inventory contract: a list of items, lookups by archetype id, by one ItemType or by a list of
 * types, add and remove operations, and an InventoryChanged event whose handlers receive the
 * inventory itself.
 */
using System.Collections.Generic;

using ServerData.Items;

namespace ServerData.Inventory
{
	public delegate void InventoryChangedHandler(IInventory Inventory);

	public interface IInventory
	{
		event InventoryChangedHandler InventoryChanged;

		IList<IInventoryItem> Items { get; }
		IInventoryItem FindItemByArchetypeId(int archetypeId);
		IList<IInventoryItem> GetItemsByType(ItemType type);
		IList<IInventoryItem> GetItemsByTypes(IList<ItemType> types);

		void AddItem(IInventoryItem newItem);
		void RemoveItem(IInventoryItem itemToRemove);
	}
}
