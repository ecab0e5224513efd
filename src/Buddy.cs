/// <summary>
/// Enumerates three values, Action, Reaction and CounterReaction, numbered 0 to 2.
/// </summary>
public enum Buddy
{
	Action,
	Reaction,
	CounterReaction
}
