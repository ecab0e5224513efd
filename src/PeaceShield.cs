
/// <summary>
/// Consumable peace shield item with no members beyond ConsumableBase.
/// </summary>
public class PeaceShield : ConsumableBase
{
	public PeaceShield() : base()
	{
	}
}
