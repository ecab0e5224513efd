
/// <summary>
/// Peace shield archetype that adds a duration read after the base item fields.
/// </summary>
public class PeaceShieldArchetype : ConsumableBaseArchetype
{
	public int duration;

    // Public
    public PeaceShieldArchetype() : base()
    {
    }

    # region JsonSerializable.ISerializable implementation
    public override void Serialize (JsonSerializable.IStreamSerializer s)
    {
         base.Serialize (s);
        s.Serialize ("duration", ref duration);
    }
    # endregion JsonSerializable.ISerializable implementation

}
