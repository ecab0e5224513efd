/*
 * Builds an inventory model over a filter on the character's item inventory, pairs it with the
 * view in a controller and gives that controller to the panel; both are disposed when this object
 * is destroyed.
 */
using UI.Inventory;
using UnityEngine;

namespace UI.Inventory
{
public class InventoryLoader : MonoBehaviour
{
	public InventoryView View;
	public InventoryPanel Panel;

	private InventoryModel Model{ get; set; }
	private InventoryController Controller{ get; set; }


	private void Start()
	{
        Model = new InventoryModel(new InventoryFilter(Character.Instance.ItemInventory));
		Controller = new InventoryController(Model, View);

        Panel.InventoryController = Controller;
	}

	private void OnDestroy()
	{
        Model.Dispose();
		Controller.Dispose();
	}
}
}
