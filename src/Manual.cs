/*
 * An item whose council value comes from its ManualArchetype.
 */
using UnityEngine;
using ServerData.Items;


public class Manual : Item
{
	public Manual()
	{
	}

	private ManualArchetype ManualArchetype { get { return Archetype as ManualArchetype; } }
	/// <summary>
	/// Returns the council number held on the item's ManualArchetype.
	/// </summary>
	public int Council { get { return ManualArchetype.council; } }
}
