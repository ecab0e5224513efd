using System;
using ServerData.Items;
using System.Collections.Generic;

namespace UI.Inventory
{
/// <summary>
/// Connects the filtered inventory to its view: filter changes from the panel go to the model, and
/// the model's item lists go to the view.
/// </summary>
public class InventoryController : IDisposable, IInventoryController
{
    public IInventoryModel Model { get; private set; }
    public IInventoryView View { get; private set; }

    public InventoryController(IInventoryModel model, IInventoryView view)
    {
        Model = model;
        View = view;

        // Balanced in Dispose, which the loader calls when it is destroyed.
        Model.ItemsChanged += OnItemsChanged;
    }

    public void SetFilters(IList<ItemType> itemTypes)
    {
        Model.SetFilters(itemTypes);
    }

    public void ClearFilters()
    {
        Model.ClearFilters();
    }

    public void ShowView()
    {
        View.ShowItems(Model.Items);
    }

    public void HideView()
    {
        View.Hide();
    }

    public void Dispose()
    {
        Model.ItemsChanged -= OnItemsChanged;
    }

    /// <summary>
    /// The view redraws only while it is visible, so filter changes made on the store tab wait for
    /// the next ShowView.
    /// </summary>
    private void OnItemsChanged(IList<IInventoryItem> items)
    {
        View.UpdateItems(items);
    }
}
}
