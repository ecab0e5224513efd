using UnityEngine;

public class RecruitLocationDisplay : MonoBehaviour
{
	/// <summary>
	/// Sets the button label and callback for selecting this location
	/// </summary>
	public BuyButton button;
	/// <summary>
	/// Passed to the recruit search as the allowed classes for this location.
	/// </summary>
	public SurvivorBase.Class[] allowedClasses;
}
