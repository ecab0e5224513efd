
/// <summary>
/// Consumable resource crate item with no members of its own.
/// </summary>
public class ResourceCrate : ConsumableBase
{
	public ResourceCrate() : base()
	{
	}
}
