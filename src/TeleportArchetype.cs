/*
 * Teleport archetype with a location string read after the base fields. Placement and Random test
 * that string for exact, case-sensitive matches.
 */
using System;


public class TeleportArchetype : ConsumableBaseArchetype
{
    // Public
    public string location;

    // Public
    public TeleportArchetype() : base()
    {
    }

    public bool Placement { get { return location == "placement"; } }

    public bool Random { get { return location == "random"; } }

    # region JsonSerializable.ISerializable implementation
    public override void Serialize (JsonSerializable.IStreamSerializer s)
    {
        base.Serialize (s);
        s.Serialize ("location", ref location);
    }
    # endregion JsonSerializable.ISerializable implementation

}
