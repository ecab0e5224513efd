/*
 * Drives the map's lighting and weather from the real local clock. GetProgress turns the time
 * since midnight into a game hour and day index. Update finds the two cycle keys around that hour
 * and lerps lights, ambient colors, the LUT post effect and the night flag between them.
 * FillStormState precomputes an hourly storm schedule from a date-based seed into stormState.
 * Update reads that schedule each frame, tweens rainWeight toward 1 or 0, and feeds the weight
 * into shader globals, particles, audio, screen water and thunder. Awake sorts keys before
 * Update's ordered key scan, and Start fills the schedule before the first lookup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DG.Tweening;

public class MapDayNight : MonoBehaviour
{
	/// <summary>
	/// Pairs an hour of the 0–24 day with a cycle key asset; the list is sorted by this time in
	/// Awake.
	/// </summary>
	[System.Serializable]
	public class Key
	{
		[Range(0,24)]
		public float time;

		[SerializeField]
		public MapDayNight_CycleKey key;
	}

	/// <summary>
	/// Real minutes per game day. GetProgress divides by it, and the rain fades use it to turn game
	/// hours into seconds: at 1, a game hour lasts 2.5 real seconds.
	/// </summary>
	[Header("Day/Night Cycle Settings")]
	[Tooltip("Total Elapsed time in minutes to complete a loop through the keys")]
	public float minPerDay = 1f;
	
	[Header("Day/Night Cycle Keys")]
	public List<Key> keys = new List<Key>();

	#region Material Controller Shaders
	private static ShaderProperty ShaderRainWeight = new ShaderProperty("_gRainWeight");
	private static ShaderProperty ShaderWindStrength = new ShaderProperty("_gWindStrength");
	private static ShaderProperty ShaderNight = new ShaderProperty("_gNight");
	private static ShaderProperty ShaderRainData = new ShaderProperty("_gRainData");				//R = contrast, G = saturation, B = darkening
	private static ShaderProperty ShaderSunColor = new ShaderProperty("_gSunColor");
	private static ShaderProperty ShaderSurvivorSunColor = new ShaderProperty("_gSurvivorSunColor");
	private static ShaderProperty ShaderWindData = new ShaderProperty("_gWindData");

	/// <summary>
	/// Last frame's wind vector; Update copies Curr into it first, so the smoothing and the z
	/// derivative can see the prior frame.
	/// </summary>
	Vector4 m_WindData_Prev = new Vector4(0, 0, 0, 0);
	Vector4 m_WindData_Curr = new Vector4(0, 0, 0, 0);
	#endregion

	[Header("Debug Controls")]
	public bool pause = false;

	[Header("Weather")]
	[Tooltip( "In Hours" )]
	public Vector2 hoursBetweenRain = new Vector2( 12f, 120f );
	[Tooltip("In Hours" )]
	public Vector2 rainTimeRange = new Vector2( 2f, 5f );
	[Tooltip("In Hours" )]
	public float rainRampInOut = 0.25f; // how fast (in hours) to go from no rain, to max rain.
	/// <summary>
	/// Last value read from stormState: an index into rainStorms, or 255 for no storm.
	/// </summary>
	public int rainConfig;

	/// <summary>
	/// Cloud amount with no rain; it is the lerp start when rainWeight is 0.
	/// </summary>
	float baseCloudAmount = 0.32f;
	[Header("Pointers")]

	[Validation.Required(Validation.Level.kWarning, "MapDayNight missing Lut Post Effect Pointer!", true, false)]
	public BlendedLUTPostEffect lutPostEffect;

	//Lights
	[SerializeField, Space(10)]
	[Validation.Required(Validation.Level.kWarning, "Day night cycle missing key light", false, true)]
	public Light keyLight;

	[SerializeField]
	[Validation.Required(Validation.Level.kWarning, "Day night cycle missing fill light", false, true)]
	public Light fillLight;

	[SerializeField]
	[Validation.Required(Validation.Level.kWarning, "Day night cycle missing back light", false, true)]
	public Light backLight;

	//Weather Particles
	[Validation.Required(Validation.Level.kWarning, "Day night cycle missing rain particles", true, false)]
	[Space(15)]
	[Header("Weather FX Pointers")]
	public ParticleSystem rainParticles;

	[Validation.Required(Validation.Level.kWarning, "Day night cycle missing mist particles", true, false)]
	public ParticleSystem mistParticles;

	[Validation.Required(Validation.Level.kWarning, "Day night cycle missing water post processing", true, false)]
	public ScreenWater waterPostProc;
	private PlanarShadowCamera planarShadowCamera;


	[Validation.Required(Validation.Level.kWarning, "Day night cycle has no rain storms defined", false, false)]
	public MapDayNight_RainConfig[] rainStorms;
	MapDayNight_RainConfig curRain;
	/// <summary>
	/// Storm blend from 0 to 1, animated by DOTween. Update uses the 0.001 and 0.999 marks to tell
	/// whether a fade has already begun.
	/// </summary>
	public float rainWeight = 0f;

	[Validation.Required(Validation.Level.kWarning, "Day night cycle missing rain audio source", true, false)]
	public AudioSource rainSource;

	[Validation.Required(Validation.Level.kWarning, "Day night cycle missing thunder sound FX", true, false)]
	public SoundFX thunderSounds;
	
	/// <summary>
	/// Seconds left before the next thunder; it only counts down while rain is heavy.
	/// </summary>
	float timeTillThunder = 2f;

	/// <summary>
	/// One byte per game hour, laid out as day*24+hour; 255 means clear, any other value indexes
	/// rainStorms.
	/// </summary>
	public byte[] stormState;
	/// <summary>
	/// Seed behind the current schedule; Update compares it with a fresh seed and refills the
	/// schedule when the date changes.
	/// </summary>
	private Vector2 stormSeed;

	float contrast;
	float saturation;
	float darkening;

	/// <summary>
	/// Takes the sine of a dot product, scales it up, keeps the fractional part in [0,1) and maps
	/// it to [-1,1). Equal inputs give equal outputs, so a schedule can be repeated. Mathf.Lerp
	/// clamps, so a negative hash picks the lower end of a range.
	/// </summary>
	float Hash(Vector2 p)

	{
		float h = Vector2.Dot(p, new Vector2(127.1f, 311.7f));
		h = Mathf.Sin(h) * 43758.5453123f;
		h -= Mathf.Floor(h);
		return -1.0f + 2.0f * h;
	}


	void Awake()
	{
		// Ascending order lets the scan in Update stop at the first key later than the current
		// hour.
		keys.Sort(delegate(Key a, Key b) {
			return a.time.CompareTo(b.time);
		});

		//cache
		planarShadowCamera = GetComponentInChildren<PlanarShadowCamera>();
	}



	//Returns X: Hour of day, Y: Day
	public Vector2 GetProgress()
	{
		// Minutes since local midnight, milliseconds included, are divided by minPerDay. The
		// integer part is the day, and the fraction times 24 is the hour. With minPerDay 1 at
		// 00:10:30: 10.5 gives day 10, hour 12. The day index restarts at local midnight.
		DateTime now = System.DateTime.Now;
		
		float time = ((now.Hour*60*60) + (now.Minute*60) + (now.Second))/60f;
		time += (now.Millisecond * 0.001f) / 60f;

	  	float totalTimeMin = 24 * 60;
	  	float cycle = time / totalTimeMin;
		// cycle*24*60 undoes the division by totalTimeMin, so total_minutes equals time.
		float total_minutes = cycle * 24f * 60f;
		float elapsedCycles = (total_minutes / minPerDay);
  					
		float day = Mathf.Floor( elapsedCycles );
		float hour = (elapsedCycles - day) * 24;

		return new Vector2( hour, day );
	}

	void Start()
	{
		FillStormState();
	}

	Vector2 GenStormSeed()
	{
		// Depends only on the date, so the schedule stays fixed through a calendar day and changes
		// after midnight.
		return new Vector2(System.DateTime.Now.DayOfYear, System.DateTime.Now.Year*32);
	}

	void FillStormState()
	{
		int hours = 24 * 60;
		// Game days in one real day, plus one: with minPerDay 1 that is 1441 days, 24 hourly slots
		// each.
		int total = Mathf.RoundToInt(hours/minPerDay) + 1;
		if(stormState == null || stormState.Length != total)
		{
			stormState = new byte[total*24];
		}

		Vector2 seed = GenStormSeed();
		stormSeed = seed;
		Vector2 seed2 = seed;
		seed2.x -= 71.6f;
		seed2.y -= 43.71f;

		// Random initial dry spell of 0 up to the maximum cooldown.
		int cooldown = Mathf.RoundToInt(Mathf.Lerp( 0f, hoursBetweenRain.y, Hash(seed) ));
		int delta = 0;

		byte curStorm = 255;

		for(int iDay = 0; iDay < total; ++iDay)
		{
			for(int iHour = 0; iHour < 24; ++iHour)
			{
				// Advancing the seed each hour gives each hour its own Hash; seed2 moves on
				// separately and picks the storm type.
				seed.x += 0.1f;

				if(curStorm== 255)
				{
					//no storm going on

					--cooldown;
					if(cooldown <= 0)
					{
						//start a new storm
						curStorm = (byte)(rainStorms.Length * ((Hash(seed2) * 0.5f + 0.5f) * 0.999f));
						// Storm duration in game hours, counted down in the else branch.
						delta = Mathf.RoundToInt(Mathf.Lerp( rainTimeRange.x, rainTimeRange.y, Hash(seed) ));
					}
				}
				else
				{
					--delta;
					if(delta <= 0)
					{
						curStorm = 255;
						// Storm over: the slot returns to 255 and a fresh dry cooldown is drawn.
						cooldown = Mathf.RoundToInt(Mathf.Lerp( hoursBetweenRain.x, hoursBetweenRain.y, Hash(seed) ));
					}
				}
				seed2.y += 0.27f;
				
				int iIndex = iDay * 24 + iHour;

				stormState[iIndex] = curStorm;
			}
		}

	}

	public int GetStormState(Vector2 progress)
	{
		// Both components are truncated, so hour 12.7 of day 3 reads slot 3*24+12 = 84.
		var value = stormState[(int)progress.y * 24 + (int)progress.x];
		return value;
	}
		

	public void Update()
	{
		if(pause)
		{
			return;
		}
		
		// Interpolation needs a previous and a next key; the component disables itself instead of
		// running.
		if(keys.Count < 2)
		{
			Debug.LogError("Day Night has less than 2 keyframes!");
			enabled = false;
			return;
		}

		if(lutPostEffect == null)
		{
			Debug.LogError("MapDayNight missing lutPostEffect");
			enabled = false;
			return;
		}


		Vector2 progress = GetProgress();
		Key prev = null, next = null;
		// Stops at the first key later than the current hour; prev keeps the last key at or before
		// it.
		for(int iKey = 0; iKey < keys.Count; ++iKey)
		{
			if(keys[iKey].time > progress.x)
			{
				next = keys[iKey];
				break;
			}
			prev = keys[iKey];
		}
		if(prev == null)
		{
			prev = keys[0];
		}
		float nextTime = 1;
		// After the last key, next wraps to the first key of the following day.
		if(next == null)
		{
			next = keys[0];
			// With keys at 6 and 18 and hour 20: prev is 18, next is 6 moved to 30, so t = 2/12 ≈
			// 0.17.
			nextTime = next.time + 24f;
		}
		else
		{
			nextTime = next.time;
		}

		// Refills the schedule once the date-based seed changes.
		if(stormSeed != GenStormSeed())
		{
			FillStormState();
		}
		rainConfig = GetStormState( progress );
		// A storm is scheduled and rain is off. Setting the weight to 0.001 keeps this branch from
		// firing again while the tween climbs. The fade lasts rainRampInOut game hours in real
		// seconds: minPerDay 1 and 0.25 hours give 0.625 s.
		if ( rainConfig != 255 && rainConfig < rainStorms.Length && rainWeight < 0.001f )
		{
			curRain = rainStorms[rainConfig];	//select rain config
			timeTillThunder = UnityEngine.Random.Range(curRain.lightningAmbientBoost.x, curRain.lightningAmbientBoost.y );

			rainWeight = 0.001f;
			float realTimeFadeThreshold = minPerDay * 60 / 24; // how many real seconds to fade over.
			DOTween.To( () => rainWeight, x => rainWeight = x, 1f, rainRampInOut * realTimeFadeThreshold );
		}
		else if( rainConfig == 255 && rainWeight > 0.999f )
		{
			rainWeight = 0.999f;
			float realTimeFadeThreshold = minPerDay * 60 / 24; // how many real seconds to fade over.
			DOTween.To( () => rainWeight, x => rainWeight = x, 0f, rainRampInOut * realTimeFadeThreshold );
		}
	
		// Fraction of the way between the two keys; keys at 6 and 18 at hour 12 give 0.5.
		float t = ((progress.x - prev.time) / (nextTime-prev.time) );

		// Weather FX
		bool fPostFXControlled = false;
		// curRain is null only before the first storm of the session; after that, rainWeight alone
		// controls the blend.
		if ( curRain != null )
		{
			fPostFXControlled = true;
			contrast = Mathf.Lerp( 1f, curRain.contrast, rainWeight );
			saturation = Mathf.Lerp( 1f, curRain.saturation, rainWeight);
			darkening = Mathf.Lerp( 1f, curRain.darkening, rainWeight );
			planarShadowCamera._CloudAmount = Mathf.Lerp( baseCloudAmount, curRain.cloudAmount, rainWeight );

			MapDayNight.ShaderRainData.SetGlobalVector( new Vector4( contrast, saturation, darkening, 0f ) );
		}
		else
		{
			contrast = 1f;
			saturation = 1f;
			darkening = 1f;
		}

		//Colors
		MapDayNight.ShaderSurvivorSunColor.SetGlobalColor(Color.Lerp( prev.key.survivorSunColor, next.key.survivorSunColor, t ) );
		lutPostEffect.Blend( t, prev.key.lut, next.key.lut, contrast, saturation, darkening, prev.key.lightenColor, next.key.lightenColor, fPostFXControlled );
		//Lights
		if(keyLight != null)
		{
			keyLight.intensity = Mathf.Lerp(prev.key.keyLightIntensity, next.key.keyLightIntensity, t);
			keyLight.color = Color.Lerp(prev.key.keyLightColor, next.key.keyLightColor, t);
			MapDayNight.ShaderSunColor.SetGlobalColor(keyLight.color);
		}
		if(fillLight != null)
		{
			fillLight.intensity = Mathf.Lerp(prev.key.fillLightIntensity, next.key.fillLightIntensity, t);
			fillLight.color = Color.Lerp(prev.key.fillLightColor, next.key.fillLightColor, t);
		}
		if(backLight != null)
		{
			backLight.intensity = Mathf.Lerp(prev.key.backLightIntensity, next.key.backLightIntensity, t);
			backLight.color = Color.Lerp(prev.key.backLightColor, next.key.backLightColor, t);
		}
		//Render Settings
		MapDayNight.ShaderSurvivorSunColor.SetGlobalColor(Color.Lerp( prev.key.survivorSunColor, next.key.survivorSunColor, t ) );
		RenderSettings.ambientGroundColor = Color.Lerp(prev.key.ambientGroundColor, next.key.ambientGroundColor, t);
		RenderSettings.ambientEquatorColor = Color.Lerp(prev.key.ambientEquatorColor, next.key.ambientEquatorColor, t);
		RenderSettings.ambientSkyColor = Color.Lerp(prev.key.ambientSkyColor, next.key.ambientSkyColor, t);
		RenderSettings.ambientIntensity = Mathf.Lerp(prev.key.ambientIntensity, next.key.ambientIntensity, t);
		//Night Override
		MapDayNight.ShaderRainWeight.SetGlobalFloat( rainWeight );

		MapDayNight.ShaderWindStrength.SetGlobalFloat( curRain != null ? curRain.windModifier * rainWeight : 0f );

		// Raising t to the 10th power keeps the night value close to prev's until late in the
		// span: t 0.5 gives about 0.001, t 0.9 about 0.35.
		float nite = Mathf.Lerp(prev.key.isNight ? 1f : 0f, next.key.isNight ? 1f : 0f, Mathf.Pow(t, 10f));
		MapDayNight.ShaderNight.SetGlobalFloat(nite);

		//*** IMPORTANT: TIMELINE ***//
		//CURRENT FRAME: N
		//PRIOR FRAME: N-1
		//NEXT FRAME: N+1

		//*** UPDATE WindData in the following fashion ***//

		m_WindData_Prev.x = m_WindData_Curr.x;
		m_WindData_Prev.y = m_WindData_Curr.y;
		m_WindData_Prev.z = m_WindData_Curr.z;
		m_WindData_Prev.w = m_WindData_Curr.w;

		// Floor on the step size keeps the z derivative from dividing by zero.
		float deltaTime = Mathf.Max(Mathf.Epsilon, Time.deltaTime);


		//////////////////////////
		// Wind Control
		
		m_WindData_Curr.y = curRain != null ? curRain.windModifier * rainWeight : 0f; 

		// Exponential smoothing: each frame moves 5% of the way toward the target wind strength.
		m_WindData_Curr.y = m_WindData_Prev.y * 0.95f + m_WindData_Curr.y * 0.05f;						// w

		// x integrates strength into a running wind phase; z is the strength's rate of change; w
		// accumulates elapsed time.
		m_WindData_Curr.x += m_WindData_Curr.y * deltaTime;

		m_WindData_Curr.z = (m_WindData_Curr.y - m_WindData_Prev.y) / deltaTime;						// delta w
		m_WindData_Curr.w += deltaTime;

		
		ShaderWindData.SetGlobalVector(m_WindData_Curr);

		ParticleSystem.EmissionModule emission = rainParticles.emission;
		var rate = emission.rate;
		// Rain emission is the storm's particle count scaled by rainWeight, or 500 if no storm has
		// been picked yet.
		rate.constantMax =  (curRain != null ? curRain.rainParticles : 500) * rainWeight;
		rate.constantMin = (curRain != null ? curRain.rainParticles : 500) * rainWeight;
		emission.rate = rate;

		

		ParticleSystem.EmissionModule mistEmission = mistParticles.emission;
		var mistRate = mistEmission.rate;
		// Reset each frame, so mist only shows for storms that enable it.
		mistRate.constantMin = 0f;
		mistRate.constantMax = 0f;
		if( curRain != null && curRain.mist )
		{
			
			mistRate.constantMax = 5f * rainWeight;
			mistRate.constantMin = 5f * rainWeight;
		}
		mistEmission.rate = mistRate;

		float fEntireZoomProgress = MapCamera.Instance ? MapCamera.Instance.percentZoom : 0f;

		if( rainSource != null )
		{
			// At zoom 0 the rain plays at half volume; from zoom 0.5 up it plays at full
			// rainWeight.
			rainSource.volume = rainWeight * Mathf.Clamp01( fEntireZoomProgress + 0.5f );
		}

		if ( waterPostProc != null )
		{
			if ( curRain != null )
			{
				// Distortion moves from the low end to the high end of the storm's range as zoom
				// goes from 0 to 1, then is scaled by the weight.
				waterPostProc.Intens = Mathf.Lerp( curRain.distortionRange.x, curRain.distortionRange.y, fEntireZoomProgress ) * rainWeight;
			}
			else
			{
				waterPostProc.Intens = 0f;
			}
		}
		

		
		// Thunder only runs once the rain is past 90%.
		if(rainWeight > 0.9f && curRain != null && curRain.thunderAndLightning )
		{
			timeTillThunder -= Time.deltaTime;
			if(timeTillThunder < 0)
			{
				timeTillThunder = UnityEngine.Random.Range(curRain.thunderFrequency.x, curRain.thunderFrequency.y );
				thunderSounds.PlayOnce(UnityEngine.Random.Range(0.6f, 1f) * rainWeight, UnityEngine.Random.Range(-0.3f, 0.3f), 0.35f);

				Sequence seq = DOTween.Sequence();

				// Flash: ambient jumps to the boost, bounces back to 1 over 0.2 s, dips to 75% of
				// the boost in 0.05 s, then settles to 1 over 0.3 s.
				var destAmbient = UnityEngine.Random.Range(curRain.lightningAmbientBoost.x, curRain.lightningAmbientBoost.y) * rainWeight;
				RenderSettings.ambientIntensity = destAmbient;
				seq.Append(
					DOTween.To( () => RenderSettings.ambientIntensity, x => RenderSettings.ambientIntensity = x, 1f, 0.2f ).SetEase(Ease.InOutBounce)
				);
				seq.Append(
					DOTween.To( () => RenderSettings.ambientIntensity, x => RenderSettings.ambientIntensity = x, destAmbient * 0.75f, 0.05f )
				);
				seq.Append(
					DOTween.To( () => RenderSettings.ambientIntensity, x => RenderSettings.ambientIntensity = x, 1f, 0.3f ).SetEase(Ease.InOutBounce)
				);
				seq.Play();
			}
		}
	}
}
