
/// <summary>
/// Consumable item for march speed boosts; adds nothing to ConsumableBase.
/// </summary>
public class MarchSpeedBoost : ConsumableBase
{
	public MarchSpeedBoost() : base()
	{
	}
}
