
/// <summary>
/// Abstract item base from which the consumable item types derive.
/// </summary>
public abstract class ConsumableBase : ServerData.Items.Item
{
	// Protected
	protected ConsumableBase() : base()
	{
	}
}
