/*
 * Connects the store model to its view. ShowView hands the view either the model's full list or
 * the items matching the given types, and HideView hides the view.
 */
using ServerData.Items;
using System.Collections.Generic;
using UI.Inventory;

namespace UI.Inventory
{
public class InventoryStoreController : IInventoryStoreController
{
    public IInventoryStoreModel Model { get; private set; }
    public IInventoryStoreView View { get; private set; }

    public InventoryStoreController(IInventoryStoreModel model, IInventoryStoreView view)
    {
        Model = model;
        View = view;
    }

    public void ShowView()
    {
        View.ShowItems(Model.Items);
    }

    public void ShowView(IList<ItemType> itemTypes)
    {
        View.ShowItems(Model.GetItemsByTypes(itemTypes));
    }

    public void HideView()
    {
        View.Hide();
    }

    private void OnStoreUpdated(IList<ItemType> itemTypes)
    {
        View.UpdateItems(Model.Items);
    }
}
}
