/*
 * Wraps an inventory filter: filter calls pass straight through, and the filter's InventoryUpdated
 * event is relayed as ItemsChanged. Items reads the filter's current result on each access.
 */
using System;
using ServerData.Items;
using System.Collections.Generic;
using UI.Inventory;

namespace UI.Inventory
{
public class InventoryModel : IDisposable, IInventoryModel
{
	public event InventoryItemsChangedHandler ItemsChanged;

    private IInventoryFilter InventoryFilter { get; set; }
    public IList<IInventoryItem> Items { get { return InventoryFilter.ActiveItems; } }

    public InventoryModel(IInventoryFilter inventoryFilter)
    {
        InventoryFilter = inventoryFilter;
        // Subscribing here ties the filter to this model until Dispose removes the handler.
        InventoryFilter.InventoryUpdated += OnInventoryChanged;
    }
		
    public void SetFilters(IList<ItemType> itemTypes)
    {
        InventoryFilter.SetFilters(itemTypes);
    }

    public void ClearFilters()
    {
        InventoryFilter.ClearFilters();
    }

    public void Dispose()
    {
        InventoryFilter.InventoryUpdated -= OnInventoryChanged;
    }

    private void OnInventoryChanged(IList<IInventoryItem> items)
    {
        // With no subscribers the update is dropped.
        if(ItemsChanged != null)
        {
            ItemsChanged(items);
        }
    }
}
}
