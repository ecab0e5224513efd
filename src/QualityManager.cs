/*
 * Singleton that holds screen scale, texture resolution and MSAA settings and notifies listeners
 * when they change. Setting textureScale or MSAALevel writes to QualitySettings (MSAA only off
 * mobile) and raises the matching event, but only when the value differs. SetScreenScale stores a
 * clamped scale and caches the resolution seen on its first call. ApplyScreenSize multiplies that
 * cached resolution by the scale, enforces a 480 px minimum height and raises
 * OnResolutionQualityChange. The nested DeviceInfo snapshots platform, GPU, CPU and screen facts
 * for display and JSON serialization.
 */
using UnityEngine;

/// <summary>
/// Common class to manipulate graphics settings.
/// </summary>
public class QualityManager : SingletonMonoBehaviour<QualityManager, CreateOnRequest>
{
	#region Delegates
	/// <summary>
	/// The property setters and ApplyScreenSize invoke handlers synchronously, after the new value
	/// is in place.
	/// </summary>
	public delegate void QualityEventHandler();
    public QualityEventHandler OnShaderQualityChange;
    public QualityEventHandler OnResolutionQualityChange;
    public QualityEventHandler OnTextureQualityChange;
    public QualityEventHandler OnMSAAQualityChange;
	#endregion

	#region Enums
	/// <summary>
	/// Cast straight to QualitySettings.masterTextureLimit, where 0 keeps full size, 1 halves and 2
	/// quarters the textures.
	/// </summary>
	public enum TextureDimention
    {
        kFull = 0,
        kHalf = 1,
        kQuarter = 2,
    }

    /// <summary>
    /// Values are sample counts passed directly to QualitySettings.antiAliasing; 0 turns MSAA off.
    /// </summary>
    public enum MSAASetting
    {
        kNone = 0,
        kLow = 2,
        kMedium = 4,
        kHigh = 8,
    }
    #endregion

    #region Properties
    public float CalculateDefaultScreenSize()
    {
		// High-density Android and iOS screens get a scale that brings the effective density down
		// to 230 DPI, e.g. 460 DPI gives 230 / 460 = 0.5. At 230 DPI or below, or on other
		// platforms, the scale is 1.
		if( Application.platform == RuntimePlatform.Android && Screen.dpi > 230 )
		{
			return 230.0f / Screen.dpi;
		}
		else if( Application.platform == RuntimePlatform.IPhonePlayer && Screen.dpi > 230 )
		{
			return 230.0f / Screen.dpi;
		}
        return 1.0f;
    }

    public float currentDPI
    {
        // Effective density after scaling, e.g. 460 DPI at scale 0.5 is 230.
        get { return Screen.dpi * screenScale; }
    }

    public TextureDimention textureScale
    {
        get { return _textureScale; }
        set
        {
            // A same-value set returns early, so no event fires and QualitySettings is not
            // written.
            if (_textureScale == value)
                return;
            _textureScale = value;

            QualitySettings.masterTextureLimit = (int)_textureScale;
            
            if (OnTextureQualityChange != null)
                OnTextureQualityChange();
        }
    }

    public MSAASetting MSAALevel
    {
        get { return _MSAALevel; }
        set
        {
            if (_MSAALevel == value)
                return;
            _MSAALevel = value;

			// Mobile devices don't need MSAA; leave it off there to avoid performance issues
			if( Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
				QualitySettings.antiAliasing = (int)value;
			}
            
			if (OnMSAAQualityChange != null)
                OnMSAAQualityChange();
        }
    }

    /// <summary>
    /// Captured from Screen.currentResolution on the first SetScreenScale call and not updated
    /// afterwards, so later scales are relative to that resolution.
    /// </summary>
    public Resolution originalResolution { get; private set; }
    private bool needsResolutionCache = true;
    public float screenScale { get { return _screenScale; } }
    private float _screenScale = 1.0f;

    // Screen size changes are only applied once this is enabled
    public bool canApplyScreenSize = false;

    private TextureDimention _textureScale = TextureDimention.kFull;
    private MSAASetting _MSAALevel = MSAASetting.kNone;
    #endregion

    #region Class DeviceInfo
    public class DeviceInfo : JsonSerializable.ISerializable
    {
        public string platform;
        public string model;
        public string type;
        public string deviceName;
        public string deviceUniqueId;

        // Graphics Information
        public int gfxDeviceId;
        public string gfxDeviceName;
        public string gfxVendor;
        public int gfxDeviceVendorId;
        public string gfxDeviceVersion;
        public int gfxMemorySize;
        public int gfxShaderLevel;
        public bool gfxMultiThreaded;

        // CPU / OS Information
        public string operatingSystem;
        public string cpuType;
        public int cpuCount;
        public int cpuMemSize;

        // Screen Size Information
        public float screenSizeInches;
        public string compressionVariant;

        public Vector2 screenPixels; // native screen resolution
        public float suggestedScale;

        public NPOTSupport npotSupport;
        public bool supportsRenderTextures;
        public bool supportsRenderToCubemap;

        // iOS Information, if preset
        public string iOSDeviceGeneration;
        public string iOSSystemVersion;

        /// <summary>
        /// Values are captured once at construction; Capture can be called again to refresh them.
        /// </summary>
        public DeviceInfo() { Capture(); }

        public void Capture()
        {
            platform = Application.platform.ToString();
            model = SystemInfo.deviceModel;
            type = SystemInfo.deviceType.ToString();
            deviceName = SystemInfo.deviceName;

            gfxDeviceId = SystemInfo.graphicsDeviceID;
            gfxDeviceName = SystemInfo.graphicsDeviceName;
            gfxMultiThreaded = SystemInfo.graphicsMultiThreaded;
            gfxVendor = SystemInfo.graphicsDeviceVendor;
            gfxDeviceVendorId = SystemInfo.graphicsDeviceVendorID;
            gfxDeviceVersion = SystemInfo.graphicsDeviceVersion;
            gfxMemorySize = SystemInfo.graphicsMemorySize;
            gfxShaderLevel = SystemInfo.graphicsShaderLevel;

            operatingSystem = SystemInfo.operatingSystem;
            cpuType = SystemInfo.processorType;
            cpuCount = SystemInfo.processorCount;
            cpuMemSize = SystemInfo.systemMemorySize;

			screenSizeInches = ScreenUtl.ScreenSizeInches;
			
			screenPixels = new Vector2 (Screen.currentResolution.width, Screen.currentResolution.height);
            // Reads the QualityManager singleton instance; QualityManager's own Awake builds a
            // DeviceInfo only after base.Awake.
            suggestedScale = SingletonMonoBehaviour<QualityManager, CreateOnRequest>.instance.CalculateDefaultScreenSize();

            npotSupport = SystemInfo.npotSupport;
            supportsRenderTextures = SystemInfo.supportsRenderTextures;
            supportsRenderToCubemap = SystemInfo.supportsRenderToCubemap;
        }

        #region Serialize Methods
        /// <summary>
        /// Passes each field by ref under a fixed key. gfxDeviceVendorId uses the key gfxVendorId,
        /// the enum goes through SerializeEnum, and platform, deviceUniqueId, gfxDeviceVersion and
        /// compressionVariant are left out.
        /// </summary>
        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.Serialize("model", ref model);
            s.Serialize("type", ref type);
            s.Serialize("deviceName", ref deviceName);

            s.Serialize("gfxDeviceId", ref gfxDeviceId);
            s.Serialize("gfxDeviceName", ref gfxDeviceName);
            s.Serialize("gfxVendor", ref gfxVendor);
            s.Serialize("gfxVendorId", ref gfxDeviceVendorId);
            s.Serialize("gfxMemorySize", ref gfxMemorySize);
            s.Serialize("gfxShaderLevel", ref gfxShaderLevel);

            s.Serialize("operatingSystem", ref operatingSystem);
            s.Serialize("cpuType", ref cpuType);
            s.Serialize("cpuCount", ref cpuCount);
            s.Serialize("cpuMemSize", ref cpuMemSize);

            s.Serialize("screenSizeInches", ref screenSizeInches);
            s.Serialize("screenPixels", ref screenPixels);
            s.Serialize("suggestedScale", ref suggestedScale);
            s.Serialize("gfxMultiThreaded", ref gfxMultiThreaded);

            ISerializableExtension.SerializeEnum<NPOTSupport>(s, "npotSupport", ref npotSupport);

            s.Serialize("supportsRenderTextures", ref supportsRenderTextures);
            s.Serialize("supportsRenderToCubemap", ref supportsRenderToCubemap);

            // Capture never sets the iOS fields, so they are null unless assigned elsewhere.
            s.Serialize("iOSDeviceGeneration", ref iOSDeviceGeneration);
            s.Serialize("iOSSystemVersion", ref iOSSystemVersion);
        }
        #endregion

        /// <summary>
        /// Builds aligned "label : value" lines, one per item, for a text area such as the
        /// performance window's device view.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.Append("Platform               : ");
            text.AppendLine(platform);

            // For phone users this is the full size of the player's screen
            text.Append("Native Screen Size     : ");
            text.Append(screenPixels.x.ToString());
            text.Append(" by ");
            text.AppendLine(screenPixels.y.ToString());
            text.Append("Suggested Scale        : ");
            text.AppendLine(suggestedScale.ToString());

            text.Append("Device Name            : ");
            text.AppendLine(deviceName);
            text.Append("Device Type            : ");
            text.AppendLine(type);
            text.Append("Device Model           : ");
            text.AppendLine(model);
            text.Append("Device Vendor Name     : ");
            text.AppendLine(gfxVendor);
            text.Append("Device Vendor Id       : ");
            text.AppendLine(gfxDeviceVendorId.ToString());
            text.Append("Device Name            : ");
            text.AppendLine(gfxDeviceName);
            text.Append("Device Id              : ");
            text.AppendLine(gfxDeviceId.ToString());
            text.Append("Graphics Memory        : ");
            text.AppendLine(gfxMemorySize.ToString());
            text.Append("Graphics Multithread   : ");
            text.AppendLine(gfxMultiThreaded.ToString());
            text.Append("Graphics Shader Level  : ");
            text.AppendLine(gfxShaderLevel.ToString());
            text.Append("Graphics NPOT Support  : ");
            text.AppendLine(npotSupport.ToString());
            text.Append("CPU Count              : ");
            text.AppendLine(cpuCount.ToString());
            text.Append("CPU Type               : ");
            text.AppendLine(cpuType);
            text.Append("System Memory          : ");
            text.AppendLine(cpuMemSize.ToString());

            text.Append("Suggested Compression  : ");
            text.AppendLine(compressionVariant);

            text.Append("Render Textures?       : ");
            text.AppendLine(supportsRenderTextures.ToString());

            text.Append("Render To CubeMaps?    : ");
            text.AppendLine(supportsRenderToCubemap.ToString());

            return text.ToString();
        }
    }
    #endregion

    #region MonoBehaviour
    public override void Awake()
    {
        base.Awake();
        // Built after base.Awake has run, because the DeviceInfo constructor reads this
        // singleton's instance for suggestedScale.
        deviceInfo = new DeviceInfo();
    }
    #endregion

    #region Public Methods

    public DeviceInfo deviceInfo;

    /// <summary>
    /// Sets the device default values
    /// </summary>
    public void SetToDefaults()
    {
        // Resets only the stored scale; nothing is applied to the screen here.
        _screenScale = CalculateDefaultScreenSize();
    }

    public void SetScreenScale(float value, bool apply = true)
    {
        // Caching happens before the equality check, so even a first call that changes nothing
        // records the starting resolution.
        if (needsResolutionCache)
        {
            originalResolution = Screen.currentResolution;
            needsResolutionCache = false;
        }

        if (_screenScale == value)
            return;
        // Clamped to 0.5..1.0, so 0.3 is stored as 0.5. Without apply, or before
        // canApplyScreenSize is true, the scale is only stored until ApplyScreenSize is called.
        _screenScale = Mathf.Clamp(value, 0.5f, 1.0f);
        if (apply && canApplyScreenSize)
            ApplyScreenSize();
    }

    public void ApplyScreenSize()
    {
        float newWidth = originalResolution.width * _screenScale;
        float newHeight = originalResolution.height * _screenScale;
        
		// Both sides scale by the same factor, keeping the aspect ratio: 1280x720 at 0.5 gives
		// 640x360, then adj = 480 / 360 = 1.333 gives 853.3x480, which the casts truncate to
		// 853x480.
		if (newHeight < 480.0f) {
			// minimum: 480px height
			var adj = 480.0f / newHeight;
			newWidth *= adj;
			newHeight *= adj;
		}

        // Keeps the current fullscreen mode.
        Screen.SetResolution((int)newWidth, (int)newHeight, Screen.fullScreen);
        if (OnResolutionQualityChange != null)
            OnResolutionQualityChange();
    }
	#endregion
}
