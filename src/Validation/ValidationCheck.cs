namespace Validation
{
	/// <summary>
	/// How far a required field is checked: DeepCheck also looks inside the assigned object.
	/// </summary>
	public enum ValidationCheck
	{
		DeepCheck
	}
}
