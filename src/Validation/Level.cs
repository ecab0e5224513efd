namespace Validation
{
	/// <summary>
	/// Severity of a missing required field.
	/// </summary>
	public enum Level
	{
		kWarning
	}
}
