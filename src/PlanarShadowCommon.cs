using UnityEngine;

/// <summary>
/// Implements a planar shadow effect with a high level of control
/// </summary>
public abstract class PlanarShadowCommon : ResourceAllocator.Component
{
	// ---------------------------------------------------------------------------
	/**
	 * Planar shadow texture parameters
	 */
	private const int k_ShadowResolutionX = 512;
	/// <summary>
	/// The X/Z split lets the longer side of the shadow bounds map to the longer texture side;
	/// UpdateShadowArea rotates the camera 90 degrees when X is the bigger extent.
	/// </summary>
	private const int k_ShadowResolutionZ = 1024;

	/**
	 * Quantization parameters (2 seems to be the best trade off of artifacts)
	 */
	private const float k_QuantizeFactor = 2.0f;

	/**
	 * Asset hide flags
	 */
	private const HideFlags k_HideFlags = HideFlags.HideAndDontSave;

	/**
	 * Cloud shadow texture
	 */
	public Texture2D	_CloudTexture	= null;
	/**
	 * Scalar for cloud contrast
	 */
	[Range( 0.0f, 1.0f )]
	public float	_CloudContrast;

	/**
	 * Replacement shader for rendering scene objects
	 */
	[Header( "Replacement shader for rendering scene objects" )]
	public Shader	_ShadowShader	= null;

	/**
	 * Horizontal and vertical Gaussian blur shader
	 */
	[Header( "Horizontal and vertical Gaussian blur shader" )]
	public Shader	_BlurShader		= null;

	/**
	 * Final composite pass shader
	 */
	[Header( "Final composite pass shader" )]
	public Shader	_FinalShader	= null;

	/**
	 * Shadow render texture
	 */
	private PlanarShadowTexture m_ShadowTexture;

	/**
	 * Game object holding the shadow camera
	 */
	private GameObject m_ShadowCameraObj;

	/**
	 * Camera rendering the shadow map
	 */
	private Camera m_ShadowCamera;

	/**
	 * Blur material
	 */
	private Material m_Mat_Blur;

	/**
	 * Final composite material
	 */
	private Material m_Mat_Final;

	/**
	 * Camera determining the shadow bounds
	 */
	private Camera m_Camera;

	/**
	 * Light casting the shadows
	 */
	private Light m_Light;

	/**
	 * @brief	Gets the camera to use for determining shadow volume
	 * @return	The camera
	 */
	protected abstract Camera GetCamera();

	/**
	 * @brief	Get the light to cast shadows
	 * @return	The light
	 */
	protected abstract Light GetLight();

	/**
	 * Actual planar height
	 */
	[Header( "Height of the ground plane" )]
	public float	_PlaneHeight	= 0.12f;

	/**
	 * Maximum height above target before fade is complete
	 */
	[Range( 1.0f, 40.0f )]
	[Header( "Maximum height above the ground plane" )]
	public float	_FadeHeight		= 20.0f;

	/**
	 * Distance scalar for shadows
	 */
	[Range( 0.0f, 1.0f )]
	[Header( "Scales the shadow area distance from the camera" )]
	public float	_DistanceScale	= 1.0f;

	/**
	 * Scalar for entire shadow effect
	 */
	[Range( 0.0f, 1.0f )]
	[Header( "Strength of the shadow effect" )]
	public float	_ShadowStrength	= 1.0f;

	/**
	 * Bias from light direction to minimize shadow acne
	 */
	[Header( "Light direction bias" )]
	[Range( 0.0f, 1.0f )]
	public float	_BiasLight		= 0.05f;

	/**
	 * Bias from normal direction to minimize shadow acne
	 */
	[Header( "Normal direction bias" )]
	[Range( 0.0f, 1.0f )]
	public float	_BiasNormal		= 0.05f;

	/**
	 * Normalized screen area to cover with shadows
	 */
	[Header( "Viewport to project shadows" )]
	public Rect _ScreenArea			= new Rect( 0.0f, 0.0f, 1.0f, 1.0f );

	/**
	 * Determines if shadow bounds is quantized - reduces artifacts during movement
	 */
	[Header( "Whether or not to quantize shadow dimensions" )]
	public bool	_QuantizeShadowArea	= true;

	/**
	 * Determines whether cloud shadows are enabled
	 */
	[Header( "Cloud shadow settings" )]
	public bool	_EnableCloudShadows	= true;

	/**
	 * Cloud scaling along X and Z
	 */
	[Range( 1.0f, 320.0f )]
	public float _CloudSize	= 100.0f;

	/**
	 * Cloud scroll speed along X
	 */
	[Range( -100.0f, 100.0f )]
	public float _CloudSpeedX	= 15.0f;

	/**
	 * Cloud scroll speed along Y
	 */
	[Range( -100.0f, 100.0f )]
	public float _CloudSpeedY	= 10.0f;

	/**
	 * Scalar for cloud shadow darkening
	 */
	[Range( 0.0f, 1.0f )]
	public float _CloudAmount	= 0.5f;

	// ---------------------------------------------------------------------------
	/**
	 * Define the shadow plane
	 */
	private Plane	m_ShadowPlane		= new Plane();

	/**
	 * Direction of the light into the shadow map (xyz) and light type (w)
	 */
	private Vector4	m_ShadowLightDir	= new Vector4( 0.0f, 0.0f, 0.0f, 0.0f );

	/**
	 * Singleton frustum rays for the camera
	 */
	private Ray[] m_FrustumRays		= new Ray[4];

	/**
	 * Intersections with the shadow plane
	 */
	private Vector3[] m_IntersectPoints = new Vector3[4];

	/**
	 * Minimum of the currently defined shadow bounds
	 */
	private Vector3	m_ShadowBounds_Min	= new Vector3( 0.0f, 0.0f, 0.0f );

	/**
	 * Maximum of the currently defined shadow bounds
	 */
	private Vector3	m_ShadowBounds_Max	= new Vector3( 0.0f, 0.0f, 0.0f );

	/**
	 * Size of the currently defined shadow bounds
	 */
	private Vector3	m_ShadowBounds_Len	= new Vector3( 0.0f, 0.0f, 0.0f );

	/**
	 * Center of the currently defined shadow bounds
	 */
	private Vector3 m_ShadowBounds_Ctr	= new Vector3( 0.0f, 0.0f, 0.0f );

	/**
	 * Current shadow fade height
	 */
	private float	 m_ShadowFadeHeight	= 1.0f;

	/**
	 * Shadow frustum (x, y, z, w) => (min.x, min.z, size.x, size.z)
	 */
	private Vector4	m_ShadowDims		= new Vector4( 0.0f, 0.0f, 0.0f, 0.0f );

	/**
	 * Shadow parameters (x, y, z, w) => (strength, light bias, normal bias, unused)
	 */
	private Vector4	m_ShadowParams		= new Vector4( 1.0f, 0.05f, 0.40f, 1.0f );

	/**
	 * Various shader matrices
	 */
	private Matrix4x4 m_mtxWorld2Shadow		= Matrix4x4.identity;
	/// <summary>
	/// World2Shadow shears world points along the light direction onto the ground plane;
	/// Shadow2Bounds then maps the fitted box to a unit cube, and World2Bounds chains the two.
	/// </summary>
	private Matrix4x4 m_mtxShadow2Bounds	= Matrix4x4.identity;
	private Matrix4x4 m_mtxWorld2Bounds		= Matrix4x4.identity;
	private Matrix4x4 m_mtxBounds2Shadow	= Matrix4x4.identity;
	private Matrix4x4 m_mtxBounds2World		= Matrix4x4.identity;

	/**
	 * Various shader vectors
	 */
	private Vector3 m_ShadowPosition	= new Vector3( 0.0f, 0.0f, 0.0f );
	/// <summary>
	/// Half extents of the bounds, with X and Z swapped when the camera is rotated, so
	/// ShadowScale.z always feeds the orthographic size.
	/// </summary>
	private Vector3 m_ShadowScale		= new Vector3( 1.0f, 1.0f, 1.0f );
	private Quaternion m_ShadowRotation	= Quaternion.identity;

	// ---------------------------------------------------------------------------
	/**
	 * Default shadow camera background clear color
	 */
	private static Color k_ClearColor = new Color( 0.0f, 0.0f, 0.0f, 0.0f );

	/**
	 * Replacement shader tag
	 */
	private static string k_RenderTag = "PlanarShadowType";

	/**
	 * Shader parameters
	 */
	private static readonly ShaderProperty	k_ShadowMtx_WorldToShadow = new ShaderProperty( "_PlanarShadow_World2Shadow" );
	private static readonly ShaderProperty	k_ShadowMtx_ShadowToBounds = new ShaderProperty( "_PlanarShadow_Shadow2Bounds" );
	private static readonly ShaderProperty	k_ShadowMtx_WorldToBounds = new ShaderProperty( "_PlanarShadow_World2Bounds" );
	private static readonly ShaderProperty	k_ShadowMtx_BoundsToWorld = new ShaderProperty( "_PlanarShadow_Bounds2World" );
	private static readonly ShaderProperty	k_ShadowLight = new ShaderProperty( "_PlanarShadow_Light" );
	private static readonly ShaderProperty	k_ShadowParams = new ShaderProperty( "_PlanarShadow_Params" );
	private static readonly ShaderProperty	k_ShadowDims = new ShaderProperty( "_PlanarShadow_Dims" );
	private static readonly ShaderProperty	k_ShadowCtr = new ShaderProperty( "_PlanarShadow_Ctr" );
	private static readonly ShaderProperty	k_ShadowMin = new ShaderProperty( "_PlanarShadow_Min" );
	private static readonly ShaderProperty	k_ShadowMax = new ShaderProperty( "_PlanarShadow_Max" );
	private static readonly ShaderProperty	k_ShadowLen = new ShaderProperty( "_PlanarShadow_Len" );

	/**
	 * Cloud shader parameters
	 */
	private static readonly ShaderProperty k_CloudTex		= new ShaderProperty( "_CloudTex" );
	private static readonly ShaderProperty k_CloudScaleOff	= new ShaderProperty( "_CloudScaleOffset" );
	private static readonly ShaderProperty k_CloudParams	= new ShaderProperty( "_CloudParams" );

	/**
	 * Shadow texture global
	 */
	private static string k_ShadowTexture = "_PlanarShadow_Tex";

	// ---------------------------------------------------------------------------
	/**
	 * @brief	Allocate resources needed by the component
	 * @return	Indication of success
	 */
	protected sealed override bool InternalAllocate()
	{
		// Any missing shader, light, camera or texture aborts allocation; OnEnable then disables
		// the component, so later code assumes all of these are set.
		if( _ShadowShader == null )
		{
			return false;
		}

		if( _BlurShader == null )
		{
			return false;
		}

		if( _FinalShader == null )
		{
			return false;
		}

		m_Light = GetLight();
		if( m_Light == null )
		{
			return false;
		}

		m_Camera = GetCamera();
		if( m_Camera == null )
		{
			return false;
		}

		// Allocated before the shadow camera because the camera's target texture and pixel rect
		// depend on its size.
		m_ShadowTexture = new PlanarShadowTexture();
		if( !m_ShadowTexture.Allocate( k_ShadowTexture
									 , k_ShadowResolutionX
									 , k_ShadowResolutionZ ) )
		{
			return false;
		}

		m_Mat_Blur = new Material( _BlurShader );
		m_Mat_Blur.hideFlags = k_HideFlags;

		m_Mat_Final = new Material( _FinalShader );
		m_Mat_Final.hideFlags = k_HideFlags;

		m_ShadowCameraObj = new GameObject();
		m_ShadowCameraObj.name = "PlanarShadowCamera";
		// The shadow camera copies the view camera's layer and culling mask, so it draws the same
		// objects that the view camera sees.
		m_ShadowCameraObj.layer = m_Camera.gameObject.layer;
		m_ShadowCameraObj.hideFlags = k_HideFlags;

		m_ShadowCamera = m_ShadowCameraObj.AddComponent< Camera >();
		m_ShadowCamera.cullingMask = m_Camera.cullingMask;
		// The camera is never rendered automatically; RenderShadows drives it once per frame
		// through RenderWithShader.
		m_ShadowCamera.enabled = false;
		m_ShadowCamera.renderingPath = RenderingPath.Forward;
		m_ShadowCamera.aspect = 1.0f;
		m_ShadowCamera.backgroundColor = k_ClearColor;
		// No clear here because RenderShadows clears the whole target by hand before rendering.
		m_ShadowCamera.clearFlags = CameraClearFlags.Nothing;
		m_ShadowCamera.depthTextureMode = DepthTextureMode.None;
		m_ShadowCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.NoDistanceSort;
		m_ShadowCamera.transparencySortMode = TransparencySortMode.Orthographic;
		m_ShadowCamera.orthographic = true;
		m_ShadowCamera.orthographicSize = 1.0f;
		// These clip and size values are placeholders; RenderShadows overwrites them every frame
		// from the fade height and the bounds.
		m_ShadowCamera.nearClipPlane = 0.0f;
		m_ShadowCamera.farClipPlane = 10.0f;
		m_ShadowCamera.hdr = false;
		m_ShadowCamera.useOcclusionCulling = false;
		m_ShadowCamera.targetTexture = m_ShadowTexture;
		// A one-pixel border stays empty on every side, so clamped sampling at the edges reads the
		// clear color and shadows do not smear past the bounds. For 512x1024 the rect is 510x1022.
		m_ShadowCamera.pixelRect = new Rect( 1.0f
										   , 1.0f
										   , m_ShadowTexture.width - 2.0f
										   , m_ShadowTexture.height - 2.0f );

		m_ShadowCamera.hideFlags = k_HideFlags;

		return true;
	}

	/**
	 * @brief	Deallocate resources used by the component
	 */
	protected sealed override void InternalDeallocate()
	{
		m_Light = null;
		m_Camera = null;

		if( m_ShadowTexture != null )
		{
			m_ShadowTexture.Deallocate();
			m_ShadowTexture = null;
		}

		if( m_ShadowCamera != null )
		{
			// The camera component is destroyed before the object that holds it.
			ResourceAllocator.SafeDestroy( m_ShadowCamera );
			m_ShadowCamera = null;
		}

		if( m_ShadowCameraObj != null )
		{
			ResourceAllocator.SafeDestroy( m_ShadowCameraObj );
			m_ShadowCameraObj = null;
		}

		if( m_Mat_Blur != null )
		{
			ResourceAllocator.SafeDestroy( m_Mat_Blur );
			m_Mat_Blur = null;
		}

		if( m_Mat_Final != null )
		{
			ResourceAllocator.SafeDestroy( m_Mat_Final );
			m_Mat_Final = null;
		}
	}

	/**
	 * @brief	Render shadows
	 * @return	Indication of success
	 */
	protected bool Render()
	{
		if( !IsAllocated() )
		{
			return false;
		}

		// The area must be computed before the globals are pushed, because the globals read the
		// vectors and matrices it fills in.
		UpdateShadowArea();
		UpdateShadowGlobals();

		if( !RenderShadows() )
		{
			return false;
		}

		if( !RenderShadowsPost() )
		{
			return false;
		}

		return true;
	}

	/**
	 * @brief	Set shader globals
	 */
	private void UpdateShadowGlobals()
	{
		k_ShadowLight.SetGlobalVector( m_ShadowLightDir );
		k_ShadowParams.SetGlobalVector( m_ShadowParams );
		k_ShadowDims.SetGlobalVector( m_ShadowDims );
		k_ShadowCtr.SetGlobalVector( m_ShadowBounds_Ctr );
		k_ShadowMin.SetGlobalVector( m_ShadowBounds_Min );
		k_ShadowMax.SetGlobalVector( m_ShadowBounds_Max );
		k_ShadowLen.SetGlobalVector( m_ShadowBounds_Len );

		k_ShadowMtx_WorldToShadow.SetGlobalMatrix( m_mtxWorld2Shadow );
		k_ShadowMtx_ShadowToBounds.SetGlobalMatrix( m_mtxShadow2Bounds );
		k_ShadowMtx_WorldToBounds.SetGlobalMatrix( m_mtxWorld2Bounds );
		k_ShadowMtx_BoundsToWorld.SetGlobalMatrix( m_mtxBounds2World );
	}

	/**
	 * @brief	Update the shadow area for the camera
	 */
	private void UpdateShadowArea()
	{
		Vector3 lightOrigin = m_Light.transform.position;
		// The light's backward vector points from the scene toward the light.
		Vector3 lightDirection = m_Light.transform.localToWorldMatrix.MultiplyVector( Vector3.back );

		if( m_Light.type == LightType.Directional )
		{
			m_ShadowLightDir.Set( lightDirection.x, lightDirection.y, lightDirection.z, 0.0f );
		}
		else
		{
			// For non-directional lights xyz holds the position and w is 1, so the shader can tell
			// a point light from a direction.
			m_ShadowLightDir.Set( lightOrigin.x, lightOrigin.y, lightOrigin.z, 1.0f );
		}

		m_ShadowFadeHeight = _FadeHeight;

		m_ShadowParams.x = _ShadowStrength;
		m_ShadowParams.y = _BiasLight;
		m_ShadowParams.z = _BiasNormal;
		m_ShadowParams.w = 1.0f;

		// Define the ground plane
		m_ShadowPlane.SetNormalAndPosition( Vector3.up, new Vector3( 0.0f, _PlaneHeight, 0.0f ) );

		// Compute screen area corners
		Vector2 areaMin = _ScreenArea.min;
		Vector2 areaMax = _ScreenArea.max;

		// Ensure values are loosely within correct range (want valid intersections)
		areaMin = Vector2.Max( areaMin, new Vector2( 0.0f, 0.0f ) );
		areaMax = Vector2.Min( areaMax, new Vector2( 1.0f, 1.0f ) );

		// Compute the frustum rays by casting from the screen area corners
		m_FrustumRays[0] = m_Camera.ViewportPointToRay( new Vector3( areaMin.x, areaMin.y, 0.0f ) );
		m_FrustumRays[1] = m_Camera.ViewportPointToRay( new Vector3( areaMin.x, areaMax.y, 0.0f ) );
		m_FrustumRays[2] = m_Camera.ViewportPointToRay( new Vector3( areaMax.x, areaMax.y, 0.0f ) );
		m_FrustumRays[3] = m_Camera.ViewportPointToRay( new Vector3( areaMax.x, areaMin.y, 0.0f ) );

		// Compute the facing direction
		Ray facingRay = m_Camera.ViewportPointToRay( new Vector3( 0.5f, 0.5f, 0.0f ) );

		// Offset the frustum rays so that they contain the full viewable range of depth values
		for( int i = 0 ; i < 4 ; ++i )
		{
			// Compute the facing projection on the frustum ray
			float facingScale = Vector3.Dot( facingRay.direction, m_FrustumRays[i].direction );
		
			// Project the frustum rays back into the camera, ensuring there is no end clipping
			m_FrustumRays[i].origin -= m_FrustumRays[i].direction * m_Camera.nearClipPlane / facingScale;

			// Pre-compute the expected bounds for comparison
			float farPlaneHeight = m_Camera.farClipPlane * _DistanceScale;
		
			// Check for an intersection with the plane
			float rayDistance;
			// A ray that points away from or parallel to the plane has no hit and falls back to
			// the far distance. facingScale converts the hit into view depth so it can be clamped
			// against the far plane, then the result is converted back to ray distance.
			if( m_ShadowPlane.Raycast( m_FrustumRays[i], out rayDistance ) )
			{
				// Shorten raycast length so that it has a max of the far clip plane
				// Put back into world space with the facing scale
				rayDistance = Mathf.Min( rayDistance * facingScale, farPlaneHeight );
			}
			else
			{
				// Point did not intersect, use the far plane
				rayDistance = farPlaneHeight;
			}

			// Set the frustum point,
			// convert the ray distance back into the space of the frustum ray
			m_IntersectPoints[i] = m_FrustumRays[i].GetPoint( rayDistance / facingScale );
		}

		// Compute the bounds of the intersect points
		m_ShadowBounds_Min.Set( float.MaxValue, float.MaxValue, float.MaxValue );
		m_ShadowBounds_Max.Set( float.MinValue, float.MinValue, float.MinValue );

		// Go through each of the intersect points and update min/max
		for( int i = 0 ; i < 4 ; ++i )
		{
			Vector3 point = m_IntersectPoints[i];
			m_ShadowBounds_Min = Vector3.Min( m_ShadowBounds_Min, point );
			m_ShadowBounds_Max = Vector3.Max( m_ShadowBounds_Max, point );
		}

		// Compute the rotation angle for the shadow camera
		bool shadowRotated = ( m_ShadowBounds_Max.x - m_ShadowBounds_Min.x )
						   > ( m_ShadowBounds_Max.z - m_ShadowBounds_Min.z );

		// Half the fade height multiplied by the light's horizontal slope per unit of height. For
		// example, a slope of 0.5 with a fade height of 20 gives a 5 unit offset, widening the
		// bounds toward the light so shadows from raised objects still land inside.
		Vector3 shadowOffset = new Vector3( -lightDirection.x / lightDirection.y * _FadeHeight * 0.5f
									      , 0.0f
									      , -lightDirection.z / lightDirection.y * _FadeHeight * 0.5f );

		// Expand the bounds with the shadow offsets
		for( int i = 0 ; i < 4 ; ++i )
		{
			Vector3 point = m_IntersectPoints[i];
			point -= shadowOffset;

			m_ShadowBounds_Min = Vector3.Min( m_ShadowBounds_Min, point );
			m_ShadowBounds_Max = Vector3.Max( m_ShadowBounds_Max, point );
		}

		// Expand the bounds by two pixels int each direction
		// This will ensure the shadow camera doesn't clip anything important
		float quantResolution = Mathf.Min( k_ShadowResolutionX, k_ShadowResolutionZ ) - 2.0f;
		Vector3 shadowMargins;
		shadowMargins.x = ( m_ShadowBounds_Max.x - m_ShadowBounds_Min.x ) / quantResolution * k_QuantizeFactor;
		shadowMargins.z = ( m_ShadowBounds_Max.z - m_ShadowBounds_Min.z ) / quantResolution * k_QuantizeFactor;
		shadowMargins.y = 0.0f;

		m_ShadowBounds_Min -= shadowMargins;
		m_ShadowBounds_Max += shadowMargins;

		// Replace height with plane height and fade height
		m_ShadowBounds_Min.y = _PlaneHeight;
		// Height covers the band from the plane up to the fade height; higher casters fall outside
		// the bounds.
		m_ShadowBounds_Max.y = _PlaneHeight + m_ShadowFadeHeight;

		// Compute the length of the bounds
		m_ShadowBounds_Len = m_ShadowBounds_Max - m_ShadowBounds_Min;

		// Compute the center of the bounds	
		m_ShadowBounds_Ctr.Set( m_ShadowBounds_Len.x * 0.5f + m_ShadowBounds_Min.x
							  , m_ShadowBounds_Len.y * 0.5f + m_ShadowBounds_Min.y
							  , m_ShadowBounds_Len.z * 0.5f + m_ShadowBounds_Min.z );

		// Compute frustum values
		m_ShadowDims.Set( m_ShadowBounds_Min.x
						, m_ShadowBounds_Min.z
						, m_ShadowBounds_Len.x
						, m_ShadowBounds_Len.z );

		// Quantize the shadow bounds in 2 unit sizes
		// Tightens the bounds a bit but can create a sizable oscillation
		// due to screen space rounding - this can help or hurt
		if( _QuantizeShadowArea )
		{
			// Floor and Ceiling before division in order to quantize the shadow area to the larger range
			m_ShadowBounds_Min.x = Mathf.Floor( m_ShadowBounds_Min.x / k_QuantizeFactor ) * k_QuantizeFactor;
			// With a factor of 2, a minimum of 3.3 becomes 2 and a maximum of 7.1 becomes 8. The
			// box only grows, so it snaps to a stable grid as the camera moves.
			m_ShadowBounds_Min.z = Mathf.Floor( m_ShadowBounds_Min.z / k_QuantizeFactor ) * k_QuantizeFactor;
			m_ShadowBounds_Max.x = Mathf.Ceil( m_ShadowBounds_Max.x / k_QuantizeFactor ) * k_QuantizeFactor;
			m_ShadowBounds_Max.z = Mathf.Ceil( m_ShadowBounds_Max.z / k_QuantizeFactor ) * k_QuantizeFactor;

			// Recompute shadow bounds
			m_ShadowBounds_Len = m_ShadowBounds_Max - m_ShadowBounds_Min;

			// Recompute frustum values to match the quantized bounds
			m_ShadowDims.Set( m_ShadowBounds_Min.x
							, m_ShadowBounds_Min.z
							, m_ShadowBounds_Len.x
							, m_ShadowBounds_Len.z );
		}

		// Fix the bounding center depending on the shadow orientation
		m_ShadowBounds_Ctr.x = m_ShadowBounds_Len.x * 0.5f + m_ShadowBounds_Min.x;
		m_ShadowBounds_Ctr.z = m_ShadowBounds_Len.z * 0.5f + m_ShadowBounds_Min.z;

		// Compute lights orthographic slope ratios
		float shadowOrthoSlope_x = -lightDirection.x / lightDirection.y;
		float shadowOrthoSlope_z = -lightDirection.z / lightDirection.y;

		// This matrix will move world space to shadow space, this is where orthogonal slope is relevant
		m_mtxWorld2Shadow = Matrix4x4.identity;
		// Row 0 gives x' = x + slope_x * (y - planeHeight), sliding points along the light onto
		// the plane. Points on the plane stay put. A light with y = 0 (horizontal) divides by
		// zero.
		m_mtxWorld2Shadow.SetRow( 0, new Vector4( 1.0f, shadowOrthoSlope_x, 0.0f, -_PlaneHeight * shadowOrthoSlope_x ) );
		m_mtxWorld2Shadow.SetRow( 1, new Vector4( 0.0f, 1.0f, 0.0f, 0.0f ) );
		m_mtxWorld2Shadow.SetRow( 2, new Vector4( 0.0f, shadowOrthoSlope_z, 1.0f, -_PlaneHeight * shadowOrthoSlope_z ) );

		// Set the shadow camera positions
		m_ShadowPosition = m_ShadowBounds_Ctr;
		m_ShadowScale = m_ShadowBounds_Len * 0.5f;
		m_ShadowRotation = Quaternion.Euler( 0.0f, 0.0f, 0.0f );

		// Flip the camera if the big axis is Z (easier for composite shader)
		if( shadowRotated )
		{
			Vector3 boundsMin = new Vector3( m_ShadowBounds_Min.z
										   , m_ShadowBounds_Min.y
										   , m_ShadowBounds_Min.x );

			Vector3 boundsMax = new Vector3( m_ShadowBounds_Max.z
										   , m_ShadowBounds_Max.y
										   , m_ShadowBounds_Max.x );

			m_ShadowScale = ( boundsMax - boundsMin ) * 0.5f;
			// Rotating 90 degrees around Y swaps the X and Z axes, so the scale uses the swapped
			// extents.
			m_ShadowRotation = Quaternion.Euler( 0.0f, 90.0f, 0.0f );
		}

		// Create a bounds to shadow matrix as the inverse of a matrix strictly defining the box transform
		m_mtxBounds2Shadow = Matrix4x4.identity;
		m_mtxBounds2Shadow.SetTRS( m_ShadowBounds_Ctr, m_ShadowRotation, m_ShadowScale );

		// Create the transform from shadow space to bounds space
		m_mtxShadow2Bounds = m_mtxBounds2Shadow.inverse;

		// Create a world to bounds matrix
		// Used in two pass blur-blend pass (final blend)
		m_mtxWorld2Bounds = m_mtxShadow2Bounds * m_mtxWorld2Shadow;

		// Create the inverse
		m_mtxBounds2World = m_mtxWorld2Bounds.inverse;
	}

	/**
	 * @brief	Render the first pass shadow map
	 * @return	Indication of success
	 */
	private bool RenderShadows()
	{
		// Cache RenderTexture states
		RenderTexture cachedRT = RenderTexture.active;

		try
		{
			// Full reset on shadow map
			Graphics.SetRenderTarget( m_ShadowTexture );
			GL.Viewport( new Rect( 0.0f, 0.0f, m_ShadowTexture.width, m_ShadowTexture.height ) );
			// The target is cleared before the light check, so a missing or dark light leaves an
			// empty shadow map instead of last frame's shadows.
			GL.Clear( false, true, k_ClearColor );

			// Check Light is valid
			if( m_Light == null || !m_Light.isActiveAndEnabled || m_Light.intensity <= Mathf.Epsilon )
			{
				return false;
			}

			// Determine camera clip
			m_ShadowCamera.nearClipPlane = -0.5f * m_ShadowFadeHeight;
			// The clip range is centered on the camera, which sits at the middle height of the
			// bounds, so it spans exactly the fade band.
			m_ShadowCamera.farClipPlane = 0.5f * m_ShadowFadeHeight;

			// Determine camera projection
			m_ShadowCamera.orthographicSize = m_ShadowScale.z;
			// Must match the texture aspect after rotation; otherwise the projection stretches the
			// bounds.
			m_ShadowCamera.aspect = m_ShadowScale.x / m_ShadowScale.z;

			// Determine camera matrix parameters
			m_ShadowCamera.transform.localPosition = m_ShadowPosition;
			// A 90 degree pitch makes the camera look straight down; the bounds rotation is
			// applied around the vertical axis first.
			m_ShadowCamera.transform.localRotation = m_ShadowRotation * Quaternion.Euler( new Vector3( 90.0f, 0.0f, 0.0f ) );
			m_ShadowCamera.transform.localScale = new Vector3( 1, 1, 1 );

			// Do the first render pass
			m_ShadowCamera.RenderWithShader( _ShadowShader, k_RenderTag );

			// Set the shadow texture
			m_ShadowTexture.SetShaderProperty();

			return true;
		}
		finally
		{
			// Restore RenderTexture states
			Graphics.SetRenderTarget( cachedRT );
		}
	}

	/**
	 * @brief	Render the post passes
	 * @return	Indication of success
	 */
	private bool RenderShadowsPost()
	{
		// Grab the source texture
		RenderTexture cameraRT = m_ShadowCamera.targetTexture;
		if( cameraRT == null )
		{
			return false;
		}

		// Get the porcessing resolutions
		int fullResX = cameraRT.width;
		// Each level halves the resolution: 512x1024 gives 256x512, 128x256 and 64x128.
		int halfResX = fullResX / 2;
		int qrtrResX = fullResX / 4;
		int eighthResX = fullResX / 8;

		int fullResY = cameraRT.height;
		int halfResY = fullResY / 2;
		int qrtrResY = fullResY / 4;
		int eighthResY = fullResY / 8;

		// Create shadow temp buffers
		RenderTexture tempShadow0 = RenderTexture.GetTemporary( halfResX, halfResY, 0, cameraRT.format );
		RenderTexture tempShadow1 = RenderTexture.GetTemporary( halfResX, halfResY, 0, cameraRT.format );

		RenderTexture tempShadow2 = RenderTexture.GetTemporary( qrtrResX, qrtrResY, 0, cameraRT.format );
		RenderTexture tempShadow3 = RenderTexture.GetTemporary( qrtrResX, qrtrResY, 0, cameraRT.format );

		RenderTexture tempShadow4 = RenderTexture.GetTemporary( eighthResX, eighthResY, 0, cameraRT.format );
		RenderTexture tempShadow5 = RenderTexture.GetTemporary( eighthResX, eighthResY, 0, cameraRT.format );

		// Cache RenderTexture states
		RenderTexture cachedRT = RenderTexture.active;

		try
		{
			// Set the filter mode to linear to get blur from blit
			tempShadow0.filterMode = cameraRT.filterMode;
			tempShadow1.filterMode = cameraRT.filterMode;

			tempShadow2.filterMode = cameraRT.filterMode;
			tempShadow3.filterMode = cameraRT.filterMode;

			tempShadow4.filterMode = cameraRT.filterMode;
			tempShadow5.filterMode = cameraRT.filterMode;

			// Perform the final shadow blur passes, take multiple samples
			Graphics.Blit( cameraRT, tempShadow0 );
			// Pass 0 and pass 1 of the blur material run one after the other per level, presumably
			// as the horizontal and vertical halves, ping-ponging between the two buffers at that
			// level.
			Graphics.Blit( tempShadow0, tempShadow1, m_Mat_Blur, 0 );
			// The destination is overwritten completely, so its old contents can be dropped before
			// reuse.
			tempShadow0.DiscardContents();
			Graphics.Blit( tempShadow1, tempShadow0, m_Mat_Blur, 1 );

			Graphics.Blit( tempShadow0, tempShadow2 );
			Graphics.Blit( tempShadow2, tempShadow3, m_Mat_Blur, 0 );
			tempShadow2.DiscardContents();
			Graphics.Blit( tempShadow3, tempShadow2, m_Mat_Blur, 1 );

			Graphics.Blit( tempShadow2, tempShadow4 );
			Graphics.Blit( tempShadow4, tempShadow5, m_Mat_Blur, 0 );
			tempShadow4.DiscardContents();
			Graphics.Blit( tempShadow5, tempShadow4, m_Mat_Blur, 1 );

			// Pipeline back out
			tempShadow2.DiscardContents();
			// Upsampling back through the quarter and half buffers with bilinear blits smooths the
			// coarsest blur level before the composite pass.
			Graphics.Blit( tempShadow4, tempShadow2 );
			tempShadow0.DiscardContents();
			Graphics.Blit( tempShadow2, tempShadow0 );

			// Do final shadow color pass
			BlitFinal( tempShadow0, cameraRT );

			return true;
		}
		finally
		{
			// Free temporary buffers
			RenderTexture.ReleaseTemporary( tempShadow0 );
			RenderTexture.ReleaseTemporary( tempShadow1 );

			RenderTexture.ReleaseTemporary( tempShadow2 );
			RenderTexture.ReleaseTemporary( tempShadow3 );

			RenderTexture.ReleaseTemporary( tempShadow4 );
			RenderTexture.ReleaseTemporary( tempShadow5 );

			// Restore RenderTexture states
			Graphics.SetRenderTarget( cachedRT );
		}
	}

	/**
	 * @brief	Perform the final blur and composite pass
	 * @param	i_SourceTex - Source blurred texture
	 * @param	i_TargetTex - Render target texture
	 */
	private void BlitFinal( Texture i_SourceTex, RenderTexture i_TargetTex )
	{
		// Reference for shader
		Material mtrl = m_Mat_Final;

		// Set the source texture
		mtrl.mainTexture = i_SourceTex;

		// Determine if cloud shading is enabled
		bool cloudsEnabled = _EnableCloudShadows
					      && _CloudTexture != null
						  && _CloudAmount > 0.0f;

		// Update cloud parameters only when enabled
		if( cloudsEnabled == false )
		{
			mtrl.DisableKeyword( "_CLOUDS_ON" );
		}
		else
		{
			mtrl.EnableKeyword( "_CLOUDS_ON" );

			// Update the cloud texture
			k_CloudTex.SetTexture( mtrl, _CloudTexture );

			// Update the cloud scalar
			k_CloudScaleOff.SetVector( mtrl, new Vector4( _CloudSize
														, _CloudSize
														, _CloudSpeedX
														, _CloudSpeedY ) );

			// Update the cloud parameters
			k_CloudParams.SetVector( mtrl, new Vector4( _CloudContrast
													  , Mathf.Pow( _CloudAmount, 0.125f )
													  , 0.0f
													  , 0.0f ) );
		}


		// Set the final target texture
		Graphics.SetRenderTarget( i_TargetTex );

		// Set the viewport, leave one pixel border
		GL.Viewport( new Rect( 1.0f
							 , 1.0f
							 , i_TargetTex.width - 2.0f
							 , i_TargetTex.height - 2.0f ) );

		GL.PushMatrix();

		// Load in an orthographic projection to get screen uv's (0,0 - 1,1)
		GL.LoadOrtho();

		// Check pass count
		int passCount = mtrl.passCount;
		
		// Iterate through render passes
		for( int i = 0; i < passCount; i++)
		{
			// Set the pass to render, on success enqueue geometry
			if( mtrl.SetPass( i ) )
			{
				// Start rendering quad
				GL.Begin( GL.QUADS );

				// Top left
				GL.TexCoord2( 0.0f, 1.0f );
				GL.Vertex3( 0.0f, 1.0f, 0.0f );

				// Top right
				GL.TexCoord2( 1.0f, 1.0f );
				GL.Vertex3( 1.0f, 1.0f, 0.0f );

				// Bottom right
				GL.TexCoord2( 1.0f, 0.0f );
				GL.Vertex3( 1.0f, 0.0f, 0.0f );

				// Bottom left
				GL.TexCoord2( 0.0f, 0.0f );
				GL.Vertex3( 0.0f, 0.0f, 0.0f );

				// End rendering quad
				GL.End();
			}
		}

		GL.PopMatrix();
	}

	/**
	 * @brief	Called when the component is enabled
	 */
	protected virtual void OnEnable()
	{
		// Try to allocate at any time
		if( !Allocate() )
		{
			this.enabled = false;
		}
	}

	/**
	 * @brief	Called when the component is disabled
	 */
	protected virtual void OnDisable()
	{
		if( IsAllocated() )
		{
			// Disable shadows
			m_ShadowParams.x = 0.0f;
			UpdateShadowGlobals();
		}

		Deallocate();
	}

	/**
	 * @brief	Called when the component should draw gizmos
	 */
	protected virtual void OnDrawGizmosSelected()
	{
		if( !IsAllocated() )
		{
			return;
		}

		// Shadow Corners
		Gizmos.color = Color.blue;
		Gizmos.DrawLine( m_IntersectPoints[0], m_IntersectPoints[1] );
		Gizmos.DrawLine( m_IntersectPoints[1], m_IntersectPoints[2] );
		Gizmos.DrawLine( m_IntersectPoints[2], m_IntersectPoints[3] );
		Gizmos.DrawLine( m_IntersectPoints[3], m_IntersectPoints[0] );

		// Shadow Area
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube( m_ShadowBounds_Ctr, m_ShadowBounds_Len );
	}
}
