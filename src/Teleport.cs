/*
 * Teleport item whose Random and Placement flags come from its archetype. Both throw if that
 * archetype is not a TeleportArchetype.
 */
using System;


public class Teleport : ConsumableBase
{
	public Teleport() : base()
	{
	}

    private TeleportArchetype TeleportArchetype { get { return Archetype as TeleportArchetype; } }

    public bool Random { get { return TeleportArchetype.Random; } }

    public bool Placement { get { return TeleportArchetype.Placement; } }
}
