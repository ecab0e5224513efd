/*
 * Filters an inventory by item type with a 32-bit mask in which bit n stands for the ItemType
 * whose value is n. SetFilters and ClearFilters rebuild the mask and raise InventoryUpdated with
 * the filtered list. ActiveItems builds a new list from the inventory on every read.
 */
using ServerData.Inventory;
using ServerData.Items;
using System.Collections.Generic;

namespace UI.Inventory
{
    public class InventoryFilter : IInventoryFilter
    {
        public event InventoryItemsChangedHandler InventoryUpdated;

        private ServerData.Inventory.IInventory Inventory { get; set; }
        /// <summary>
        /// -1 has every bit set, so every type passes.
        /// </summary>
        private int ActiveFilter = -1;

        public IList<IInventoryItem> ActiveItems { get { return GetFilteredItems(Inventory.Items); } }

        public InventoryFilter(IInventory inventory)
        {
            Inventory = inventory;
        }

        public void SetFilters(IList<ItemType> itemTypeFilters)
        {
            if(itemTypeFilters != null)
            {
                ActiveFilter = GetFilterMask(itemTypeFilters);

                if(InventoryUpdated != null)
                {
                    InventoryUpdated(ActiveItems);
                }
            }
            else
            {
                // A null list clears all filters, the same as an empty one.
                ClearFilters();
            }
        }

        public void ClearFilters()
        {
            ActiveFilter = -1;

            if(InventoryUpdated != null)
            {
                InventoryUpdated(ActiveItems);
            }
        }

        private int GetFilterMask(IList<ItemType> itemTypeFilters)
        {
            int mask = 0;

            // An empty list or one containing ItemType.Invalid means no filtering.
            if(itemTypeFilters.Contains(ItemType.Invalid) || itemTypeFilters.Count == 0)
            {
                mask = -1;

                return mask;
            }

            for(int i = 0; i < itemTypeFilters.Count; i ++)
            {
                // The shift is masked to 0..31; for example, type value 3 sets bit 3 (mask 8), and
                // value 33 also lands on bit 1.
                mask |= 1 << ((int)itemTypeFilters[i] & (sizeof(int) * 8) - 1);
            }

            return mask;
        }

        private IList<IInventoryItem> GetFilteredItems(IList<IInventoryItem> items)
        {
            IList<IInventoryItem> filteredItems = new List<IInventoryItem>();

            for(int i = 0; i < items.Count; i ++)
            {
                // Shifts the mask right by the item's type value and tests the low bit; C# masks
                // an int shift count to five bits, matching GetFilterMask.
                if((ActiveFilter >> (int)items[i].Type & 1) != 0)
                {
                    filteredItems.Add(items[i]);
                }
            }

            return filteredItems;
        }
    }
}
