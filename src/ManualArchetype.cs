/*
 * Item archetype that adds a council number read from the "council" key.
 */
using ServerData.Items;
using static JsonSerializable;


public class ManualArchetype : ItemArchetype
{
	public int council;

	public override void Serialize(IStreamSerializer s)
	{
		// The base archetype fields are read first, then the council number.
		base.Serialize(s);
		s.Serialize("council", ref council);
	}
}
