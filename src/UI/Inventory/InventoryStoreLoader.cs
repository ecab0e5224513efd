/*
 * Creates the store model over the shared item archetype cache, wraps it with the view in a
 * controller and assigns that controller to the panel's StoreController at Start.
 */
using UI.Inventory;
using UnityEngine;

namespace UI.Inventory
{
public class InventoryStoreLoader : MonoBehaviour
{
    public InventoryStoreView View;
    public InventoryPanel Panel;

    private InventoryStoreModel Model { get; set; }
    private InventoryStoreController Controller { get; set; }


    private void Start()
    {
        Model = new InventoryStoreModel(ItemArchetypeCache.Instance);
        Controller = new InventoryStoreController(Model, View);

        Panel.StoreController = Controller;
    }

    private void OnDestroy()
    {

    }
}
}
