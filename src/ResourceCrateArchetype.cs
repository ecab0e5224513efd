/*
 * Resource crate archetype: after the base item fields it reads how much of which resource the
 * crate holds. The denomination is a number and the resource a ResourceDescription.Type enum.
 */
using System;


public class ResourceCrateArchetype : ConsumableBaseArchetype
{
	public int Denomination;
	public ResourceDescription.Type ResourceType;

    // Public
    public ResourceCrateArchetype() : base()
    {
    }

    # region JsonSerializable.ISerializable implementation
    public override void Serialize (JsonSerializable.IStreamSerializer s)
    {
         base.Serialize (s);
        s.Serialize ("denomination", ref Denomination);
        s.SerializeEnum( "resource", ref ResourceType );
    }
    # endregion JsonSerializable.ISerializable implementation

}
