/*
 * One keyframe of the day/night cycle as an asset. MapDayNight lerps each color and intensity
 * between the two keys around the current hour. It blends isNight as 0 or 1, and passes lut and
 * lightenColor to the LUT post effect.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu]
public class MapDayNight_CycleKey : ScriptableObject
{
	[Header("Lighting Colors")]
	[SerializeField]
	public Color keyLightColor;
	[SerializeField]
	public Color fillLightColor;
	[SerializeField]
	public Color backLightColor;
	[SerializeField, Header("Gradient Sky Colors")]
	public Color ambientSkyColor;
	[SerializeField]
	public Color ambientEquatorColor;
	[SerializeField]
	public Color ambientGroundColor;

	[Header("Post Colors and FX")]
	[SerializeField, Validation.Required(Validation.Level.kWarning, "Day night cycle keyframe without a lut texture", true, false)]
	public Texture2D lut;
	[SerializeField]
	public Color lightenColor;

	[SerializeField, Header("Other Settings")]
	public bool isNight;

	[Header("Special Shader Settings")]
	[SerializeField]
	public Color survivorSunColor;

	/// <summary>
	/// These are lerped into each light's intensity and into RenderSettings.ambientIntensity.
	/// </summary>
	[Header("Light Settings")]
	[SerializeField]
	public float keyLightIntensity = 0.7f;
	[SerializeField]
	public float fillLightIntensity = 0.2f;
	[SerializeField]
	public float backLightIntensity = 0.2f;
	[SerializeField]
	public float ambientIntensity = 0.5f;
}
