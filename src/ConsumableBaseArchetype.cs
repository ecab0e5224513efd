
/// <summary>
/// Archetype base class that the consumable archetypes derive from.
/// </summary>
public class ConsumableBaseArchetype : ItemArchetype
{
    // Public
    public ConsumableBaseArchetype() : base()
    {
    }

}
