
/// <summary>
/// Consumable raiding party recall item with no members of its own.
/// </summary>
public class RaidingPartyRecall : ConsumableBase
{
	public RaidingPartyRecall() : base()
	{
	}
}
