
/// <summary>
/// Consumable timer speedup item with no members of its own.
/// </summary>
public class TimerSpeedup : ConsumableBase
{
	public TimerSpeedup() : base()
	{
	}
}
