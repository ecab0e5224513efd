/*
 * Handles the go-to for a resource-production requirement by moving the base view to the building
 * that matches the symbol.
 */
using UnityEngine;
using UnityEngine.Events;
using ServerData.Buildings;

public class ProduceResourceGoToParams : GoToParams
{
	public string symbol;

	public int quantity;

	public ProduceResourceGoToParams()
	{
	}

	public override void Serialize (JsonSerializable.IStreamSerializer s)
	{
		base.Serialize (s);
		s.Serialize ("symbol", ref this.symbol);
		s.Serialize ("quantity", ref this.quantity);
	}

	public override UnityAction GetGotoAction ()
	{
		return new UnityAction (this.LaunchBaseViewAndUI);
	}

	public void LaunchBaseViewAndUI ()
	{
		BuildingManager manager = Character.Instance.BuildingManager;
		IBuilding building = null;
		// Navigation happens only if TryGetBuilding finds a building for the symbol; otherwise the
		// action does nothing. quantity is serialized but not used here.
		if (manager.TryGetBuilding (this.symbol, ref building))
		{
			BuildingManager.GoTo (building);
		}
	}
}
