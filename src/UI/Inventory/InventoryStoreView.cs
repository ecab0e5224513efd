/*
 * Shows store items in a virtual list of InventoryStoreItemDisplay rows, using the object's own
 * active state as its visibility.
 */
using ServerData.Items;
using System.Collections.Generic;
using UI.Inventory;
using UnityEngine;
using VirtualList;

namespace UI.Inventory
{
public class InventoryStoreView : MonoBehaviour, IInventoryStoreView
{
    public AbstractVirtualList ItemList;

    private IList<ItemArchetype> CurrentItems{ get; set; }
    private bool IsVisible { get { return gameObject.activeSelf; } }

    public void UpdateItems(IList<ItemArchetype> items)
    {
        // Updates are ignored while hidden, so an update never reactivates the view.
        if(IsVisible)
        {
            ShowItems(items);
        }
    }

    public void ShowItems(IList<ItemArchetype> items)
    {
        CurrentItems = items;

        ItemList.SetSource(new SimpleSource<ItemArchetype, InventoryStoreItemDisplay>(CurrentItems));
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        // Clears the list rows before deactivating.
        ItemList.Clear();
        gameObject.SetActive(false);
    }
}
}
