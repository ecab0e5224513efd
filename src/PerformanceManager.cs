/*
 * Keeps one static performance Level that is built in Awake and then pushed to asset bundles,
 * prefab streaming, bird and walker density, and registered LOD cameras. Level starts from field
 * defaults, is lowered by memory, screen size and graphics API, and is then overwritten by
 * settings saved as JSON in PlayerPrefs. Saved data carries a revision number so that older saves
 * are skipped. Cameras receive the current level when they register and again on each
 * ApplySettings.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

public class PerformanceManager : SingletonMonoBehaviour<PerformanceManager, CreateOnRequest>
{

	public class Level : JsonSerializable.ISerializable
    {
		/// <summary>
		/// The values are percentages; ApplySettings divides them by 100, so Medium gives a density
		/// modifier of 0.66.
		/// </summary>
		public enum AmbientLifeLevel
		{
			None = 0,
			Low = 33,
			Medium = 66,
			High = 100
		};

		public bool useScreenWater = false;
		/// <summary>
		/// Saves written with a lower revision are ignored on load.
		/// </summary>
		public int revisionNumber = 3;

        public PrefabStream.DetailLevel streamDetailLevel = PrefabStream.DetailLevel.High;
		public AssetBundleManager.BundleVariantLevel bundleVariantLevel = AssetBundleManager.BundleVariantLevel.hd;
		public MultiResolutionDisplay.ETargetDensity dpiTarget = MultiResolutionDisplay.DefaultDensity;
		public RenderTexWrapper.AntiAlias sceneAntiAlias = RenderTexWrapper.AntiAlias.AntiAlias2x;
		public int multiResScaleNumerator = 3;
		public int multiResScaleDenominator = 4;
		public AmbientLifeLevel ambientWalkers = AmbientLifeLevel.High;
		public AmbientLifeLevel ambientBirds = AmbientLifeLevel.High;
		public bool shadows = true;

		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			if(s.isLoading)
			{
				int revisionNum = 0;
				s.Serialize("revisionNum", ref revisionNum);
				// For example, a saved revision of 2 is less than 3, so loading stops here and
				// every other field keeps its current value.
				if(revisionNum < revisionNumber) return;
			}else{
				s.Serialize("revisionNum", ref revisionNumber);
			}
			s.SerializeEnum("bundleLevel", ref bundleVariantLevel);
            s.SerializeEnum("streamDetail", ref streamDetailLevel);
            s.SerializeEnum("dpiTarget", ref dpiTarget);
			s.SerializeEnum("sceneAntiAlias", ref sceneAntiAlias);
			s.Serialize("scaleNumerator", ref multiResScaleNumerator);
			s.Serialize("scaleDenominator", ref multiResScaleDenominator);
			s.Serialize("useScreenWater", ref useScreenWater);
			s.SerializeEnum("ambientWalkers", ref ambientWalkers);
			s.SerializeEnum("ambientBirds", ref ambientBirds);
			s.Serialize("shadows", ref shadows);
		}
		
        public void SaveToPrefs()
		{
			var dict = JsonSerializable.Serialize(this);
            var json = Json.Serialize(dict);
			PlayerPrefs.SetString("PerformanceManagerSettings", json);
		}

		/// <summary>
		/// Returns false and changes nothing when no setting was ever saved. Awake does not check
		/// the result.
		/// </summary>
		public bool LoadFromPrefs()
		{
			// This must use the same key that SaveToPrefs writes.
			var json = PlayerPrefs.GetString("PerformanceManagerSettings", string.Empty);
			if(string.IsNullOrEmpty(json)) return false;
			var dict = Json.Deserialize(json) as Dictionary<string, object>;
			JsonSerializable.Deserialize(this, dict, JsonSerializable.ListMode.kReplace);
			return true;
		}
		
        
    }
	
	/// <summary>
	/// Shared by all code and null until Awake runs, so a camera registered before then is applied
	/// with null.
	/// </summary>
	public static Level currentLevel;

    public List<LODCamera> cameras = new List<LODCamera>();

	public PerformanceManager(){

    }
	
    public void ReceivedMemoryWarning(string message)
    {
        new TalreRia.CustomEvent(this, "performance")
            .Category("memory_warning")
            .Value(QualityManager.instance.deviceInfo.ToString())
            .Send();
    }
	
    public void RegisterCamera(LODCamera c)
    {
        cameras.Add(c);
        // A new camera gets the current level at once rather than waiting for the next
        // ApplySettings.
        c.Apply(currentLevel);
    }
    public void UnregisterCamera(LODCamera c)
    {
        cameras.Remove(c);
    }

    // platform specific things to set on startup:
    public void SetInitialLevelsBasedOnDevice(Level l)
    {
        // OpenGL ES 2 devices drop to the low stream detail, the sd bundle variant, a 5/8 scale,
        // no anti-aliasing and low ambient life.
        if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2){
            l.streamDetailLevel = PrefabStream.DetailLevel.Low;
            l.bundleVariantLevel = AssetBundleManager.BundleVariantLevel.sd;
            l.multiResScaleNumerator = 5;
            l.multiResScaleDenominator = 8;
            l.sceneAntiAlias = RenderTexWrapper.AntiAlias.AntiAliasOff;
            l.ambientBirds = Level.AmbientLifeLevel.Low;
            l.ambientWalkers = Level.AmbientLifeLevel.Low;
        }
	}

	
    public override void Awake()
    {
        base.Awake();

        currentLevel = new Level();
		
        if (SystemInfo.systemMemorySize < 1500 || ScreenUtl.ScreenSizeInches < 4.5f){
            // only a weak decline to sd - if its really crashing people may drop stability quite quickly, meaning we can't iterate on future performance solutions effectively
            currentLevel.bundleVariantLevel = AssetBundleManager.BundleVariantLevel.sd;
        }
        // Device checks run after the memory and screen check and before loading prefs, so saved
        // settings take precedence over both.
        SetInitialLevelsBasedOnDevice(currentLevel);

        currentLevel.LoadFromPrefs();

        // The bundle variant is pushed only here. ApplySettings does not set it again.
        AssetBundleManager.variantLevel = currentLevel.bundleVariantLevel;
        
		ApplySettings();
	}

	public void ApplySettings()
	{
		PrefabStream.detailLevel = currentLevel.streamDetailLevel;
        
		// Either manager may not exist yet, so each one is updated only if present.
		if(FlockManager.instance != null){
			FlockManager.instance.densityModifier = (int)currentLevel.ambientBirds / 100f;
		}
		if(Wanderer.instance != null){
			Wanderer.instance.densityModifier = (int)currentLevel.ambientWalkers / 100f;
		}

		for(int i = 0; i < cameras.Count; ++i){
			cameras[i].Apply(currentLevel);
		}
	}
}
