/*
 * Settings for one storm type, picked by index from the hourly schedule. MapDayNight blends each
 * value in from a neutral base by rainWeight.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu]
public class MapDayNight_RainConfig : ScriptableObject
{
	[Header("Thunder Storms")]
	[Tooltip("In Seconds")]
	[SerializeField]
	public bool thunderAndLightning;
	[SerializeField]
	public bool mist;

	[Header("Cloud Settings")]
	[SerializeField]
	public float cloudAmount;
	[SerializeField]
	public float cloudContrast;

	[Header("Rain Settings")]
	[SerializeField]
	public float contrast = 0.85f;
	[SerializeField]
	public float saturation = 0.7f;
	[SerializeField]
	public float darkening = 1f;
	[SerializeField]
	public int rainParticles = 500;
	[SerializeField]
	public Vector2 distortionRange = new Vector2( 0.005f, 0.03f );
	[SerializeField]
	public float windModifier = 1f;
	[SerializeField]
	public float shaderIntensity = 1f;
	/// <summary>
	/// Ambient intensity range for a lightning flash, before scaling by rainWeight;
	/// thunderFrequency is the range of seconds between strikes.
	/// </summary>
	[SerializeField]
	public Vector2 lightningAmbientBoost = new Vector2( 2f, 3f );
	[SerializeField]
	public Vector2 thunderFrequency = new Vector2( 5f, 12f );



}
