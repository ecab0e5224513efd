/*
 * Sets a radial Image's fill from a value clamped to min..max and divided by max; for example, 5
 * in 0..10 gives 0.5.
 */
using UnityEngine;
using UnityEngine.UI;//for Image instead of Sprites

public class RadialProgressItem : MonoBehaviour {
	[Validation.Required(Validation.Required.RequiredType.Error, "RadialProgressItem must have a fill image assigned")]
	public Image radialFillImage;
	
	public void Set(float value, float min, float max)
	{
		radialFillImage.fillAmount = Mathf.Clamp(value, min, max) / max;
	}
	public void Set(float normalizedValue)
	{
		Set(normalizedValue, 0, 1);
	}

}
