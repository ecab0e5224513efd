/*
 * Handles the go-to for a survivor-upgrade requirement by moving the base view to the survivor
 * management building.
 */
using UnityEngine;
using UnityEngine.Events;

public class UpgradeSurvivorGoToParams : GoToParams
{
	public string symbol;

	public int templateId;

	public int quantity;

	public UpgradeSurvivorGoToParams()
	{
	}

	public override void Serialize (JsonSerializable.IStreamSerializer s)
	{
		base.Serialize (s);
		s.Serialize ("symbol", ref this.symbol);
		s.Serialize ("template_id", ref this.templateId);
		s.Serialize ("quantity", ref this.quantity);
	}

	public override UnityAction GetGotoAction ()
	{ 
		return new UnityAction (this.LaunchBaseViewAndUI);
	}

	public void LaunchBaseViewAndUI ()
	{ 
		// The symbol, template and quantity are serialized but not used; the target is always the
		// SurvivorManagement building.
		SurvivorManagement managementBuilding = Character.Instance.BuildingManager.SurvivorManagement ();
		BuildingManager.GoTo (managementBuilding);
	}
}
