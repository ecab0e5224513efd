/*
 * Null object for requirement types without a go-to. It is one shared instance with no fields to
 * serialize, its action does nothing, and SupportsGoTo returns false.
 */
using UnityEngine;
using UnityEngine.Events;

public class NullGoToParams : GoToParams
{
	public static readonly NullGoToParams Instance = new NullGoToParams();

	public override void Serialize(JsonSerializable.IStreamSerializer s)
	{
	}

	public override UnityAction GetGotoAction()
	{
		return new UnityAction(() => {});
	}

	public override bool SupportsGoTo()
	{
		return false;
	}
}
