
/// <summary>
/// Archetype for raiding party recall items; adds no fields of its own.
/// </summary>
public class RaidingPartyRecallArchetype : ConsumableBaseArchetype
{
    // Public
    public RaidingPartyRecallArchetype() : base()
    {
    }

}
