/*
 * Resets the CanvasGroup's alpha to Alpha each time this component is enabled.
 */
using UnityEngine;

public class CanvasSetAlphaOnEnable: MonoBehaviour 
{
	public CanvasGroup Group;
	public float Alpha = 1f;
	
	void OnEnable()
	{
		Group.alpha = Alpha;
	}
}
