/*
 * Handles the go-to for a survivor-recruitment requirement by moving the base view to the
 * recruitment building.
 */
using UnityEngine;
using UnityEngine.Events;

public class SurvivorRecruitGoToParams : GoToParams
{
	public string symbol;

	public int templateId;

	public int quantity;

	public bool isStatic;

	public SurvivorRecruitGoToParams()
	{
	}

	public override void Serialize (JsonSerializable.IStreamSerializer s)
	{
		base.Serialize (s);
		s.Serialize ("symbol", ref this.symbol);
		s.Serialize ("template_id", ref this.templateId);
		s.Serialize ("quantity", ref this.quantity);
		s.Serialize ("is_static", ref this.isStatic);
	}

	public override UnityAction GetGotoAction ()
	{
		return new UnityAction (this.LaunchBaseViewAndUI);
	}

	public void LaunchBaseViewAndUI ()
	{
		// The serialized symbol, template, quantity and static flag are not used; the target is
		// always the IntelRecruitment building.
		IntelRecruitment recruitment = Character.Instance.BuildingManager.IntelRecruitment ();
		BuildingManager.GoTo (recruitment);
	}
}
