/*
 * One progress counter of an objective, with a goto hook; it counts as met once currentValue
 * reaches targetValue.
 */
using static JsonSerializable;

public class ObjectiveRequirement : ISerializable, IChapterRequirement
{
	public string description;
	public float currentValue;
	public float targetValue;
	public GoToParams goToParams;

	public virtual void Serialize(IStreamSerializer s)
	{
		s.Serialize("description", ref description);
		s.Serialize("current_value", ref currentValue);
		s.Serialize("target_value", ref targetValue);
		s.SerializePolymorphic<GoToParams>("goto_params", ref goToParams, GoToParams.Factory);
	}

	public override string ToString()
	{
		// E.g. description "Train troops" at 3 of 10 gives "Train troops (3/10)".
		return string.Format("{0} ({1}/{2})", description, currentValue, targetValue);
	}

	public bool IsRequirementMet()
	{
		return currentValue >= targetValue;
	}

	public float GetRequirementCompletionPercentage()
	{
		// Not clamped: 15 of 10 gives 1.5.
		return currentValue/targetValue;
	}
}
