/*
 * Handles the go-to for a council-upgrade requirement by moving the base view to the council
 * management building.
 */
using UnityEngine;
using UnityEngine.Events;

public class UpgradeCouncilGoToParams : GoToParams
{
	public string symbol;

	public int descId;

	public int level;

	public UpgradeCouncilGoToParams()
	{
	}

	public override void Serialize (JsonSerializable.IStreamSerializer s)
	{
		base.Serialize (s);
		s.Serialize ("symbol", ref this.symbol);
		s.Serialize ("desc_id", ref this.descId);
		s.Serialize ("level", ref this.level);
	}

	public override UnityAction GetGotoAction ()
	{ 
		return new UnityAction (this.LaunchBaseViewAndUI);
	}

	public void LaunchBaseViewAndUI ()
	{ 
		// The symbol, description id and level are serialized but not used; the target is always
		// the CouncilManagement building.
		CouncilManagement managementBuilding = Character.Instance.BuildingManager.CouncilManagement ();
		BuildingManager.GoTo (managementBuilding);
	}
}
