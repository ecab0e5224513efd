/*
 * Lets PerformanceManager adjust this camera's quality features. While enabled the camera stays
 * registered with the manager, and Apply pushes a level's shadow, density, anti-aliasing, scale
 * and screen-water settings onto whichever optional sibling components exist.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LODCamera : MonoBehaviour
{
	private MultiResolutionDisplay multiResDisplay;
	private MultiResolutionScene   multiResScene;
	private ScreenWater            screenWater;
	private PlanarShadowCamera     shadowCam;


	void OnEnable()
	{
		SingletonMonoBehaviour<PerformanceManager, CreateOnRequest>.instance.RegisterCamera(this);
	}

	void OnDisable()
	{
		// Checked first so that disabling during teardown does not go through instance when no
		// manager exists.
		if (SingletonMonoBehaviour<PerformanceManager, CreateOnRequest>.exists)
		{
			SingletonMonoBehaviour<PerformanceManager, CreateOnRequest>.instance.UnregisterCamera(this);
		}
	}

	void Awake()
	{
		// Any of these may be null; Apply skips the ones that are missing.
		multiResDisplay = GetComponent<MultiResolutionDisplay>();
		multiResScene   = GetComponent<MultiResolutionScene>();
		screenWater     = GetComponent<ScreenWater>();
		shadowCam       = GetComponent<PlanarShadowCamera>();

		Camera cam = GetComponent<Camera>();
		// Opaque objects are drawn without distance sorting, and transparent ones are sorted along
		// the view direction.
		cam.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.NoDistanceSort;
		cam.transparencySortMode = TransparencySortMode.Orthographic;
	}

	public void Apply(PerformanceManager.Level l)
	{
		if (shadowCam != null)
		{
			shadowCam.enabled                 = l.shadows;
		}

		if (multiResDisplay != null)
		{
			multiResDisplay._TargetDensity    = l.dpiTarget;
		}

		if (multiResScene != null)
		{
			multiResScene._AntiAlias          = l.sceneAntiAlias;
			multiResScene._ScaleNumerator     = l.multiResScaleNumerator;
			multiResScene._ScaleDenominator   = l.multiResScaleDenominator;
		}

		if (screenWater != null)
		{
			screenWater.enabled = l.useScreenWater;
		}
	}
}
