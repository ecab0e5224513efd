using UnityEngine;

/// <summary>
/// MultiResScene: attach to the scene camera.
/// The scene camera will be setup to render to a lower resolution render target,
/// which will then be upscaled nicely.
/// </summary>
[AddComponentMenu("AlvaTra/Graphics/MultiResScene")]
[RequireComponent(typeof(Camera))]
public class MultiResolutionScene : MonoBehaviour
{
	public const int DefaultScaleNumerator = 3;
	public const int DefaultScaleDenominator = 4;
	public const RenderTexWrapper.AntiAlias DefaultAntiAlias = RenderTexWrapper.AntiAlias.AntiAlias2x;

	[Validation.Required(1, "Scene camera is required")]
	[Header("Camera to render at reduced resolution")]
	public Camera _SceneCamera;

	[Header("Scale fraction for scene-only resolution")]
	[Range(1,8)]
	public int _ScaleNumerator = DefaultScaleNumerator;
	[Range(1,8)]
	public int _ScaleDenominator = DefaultScaleDenominator;

	[Header("Multi-sample antialiasing settings")]
	public RenderTexWrapper.AntiAlias _AntiAlias = DefaultAntiAlias;
	[Header("Material to upscale the scene")]
	[Validation.Required(1, "Upscale material is required")]
	public Material _UpscaleMaterial;

	private MultiResolutionTexture m_SceneTexture = new MultiResolutionTexture();
	public static string TextureName = "_SceneTex";

	private RenderTexWrapper.AntiAlias m_LastAA = RenderTexWrapper.AntiAlias.AntiAliasOff;
	private RenderTexture m_CameraTexture = null;
	private Material m_Material = null;

	[System.Diagnostics.Conditional("FALSE")]
	protected static void Log( string format, params object[] args )
	{
	}

	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	protected static void LogError( string format, params object[] args )
	{
		UnityEngine.Debug.LogErrorFormat( format, args );
	}

	/// <summary>
	/// The keyword and texture setters do nothing while the component is disabled or has no upscale
	/// material.
	/// </summary>
	public void DisableKeyword(string keyword)
	{
		if (m_Material != null)
		{
			m_Material.DisableKeyword(keyword);
		}
	}

	public void EnableKeyword(string keyword)
	{
		if (m_Material != null)
		{
			m_Material.EnableKeyword(keyword);
		}
	}

	public void SetTexture(int nameID, Texture texture)
	{
		if (m_Material != null)
		{
			m_Material.SetTexture(nameID, texture);
		}
	}

	public void SetTexture(string propertyName, Texture texture)
	{
		if (m_Material != null)
		{
			m_Material.SetTexture(propertyName, texture);
		}
	}

	public void OnEnable()
	{
		if (_SceneCamera != null)
		{
			// Record the original render target
			m_CameraTexture = _SceneCamera.targetTexture;
		}

		if (_UpscaleMaterial != null)
		{
			// The material is a hidden per-instance copy, so keyword and texture changes never
			// touch the shared asset. It is destroyed in OnDisable.
			m_Material = new Material(_UpscaleMaterial);
			m_Material.hideFlags = HideFlags.HideAndDontSave;
			m_Material.CopyPropertiesFromMaterial(_UpscaleMaterial);
		}
	}

	public void OnDisable()
	{
		if (_SceneCamera != null)
		{
			// Restore the original render target
			_SceneCamera.targetTexture = m_CameraTexture;
		}

		m_SceneTexture.Deallocate();
		ResourceAllocator.SafeDestroy(m_Material);
		m_Material = null;
	}

	public void LateUpdate()
	{
		if (_SceneCamera == null)
		{
			return;
		}

		int nTexWidth = 0;
		int nTexHeight = 0;
		if (m_CameraTexture == null)
		{
			// Either device full-screen, or camera rendering to the entire window
			nTexWidth = Screen.width;
			nTexHeight = Screen.height;
		}
		else
		{
			// Camera rendering to a render texture of a specific width
			nTexWidth = m_CameraTexture.width;
			nTexHeight = m_CameraTexture.height;
		}

		// For example, a 1920x1080 target at 3/4 gives a 1440x810 scene texture. Integer division
		// truncates any fraction.
		int nWidth = (nTexWidth * _ScaleNumerator) / _ScaleDenominator;
		int nHeight = (nTexHeight * _ScaleNumerator) / _ScaleDenominator;

		// Has the size of the texture changed?
		if ((m_SceneTexture.width != nWidth) || (m_SceneTexture.height != nHeight) || (m_LastAA != _AntiAlias))
		{
			// The camera is pointed back at its original target before the scene texture is
			// reallocated. This keeps it off a texture that is about to be replaced.
			_SceneCamera.targetTexture = m_CameraTexture;
			m_LastAA = _AntiAlias;

			// Destroy previous and re-create
			RenderTexWrapper.Attribs Attribs = new RenderTexWrapper.Attribs();
			Attribs.antiAliasing = _AntiAlias;
			m_SceneTexture.Allocate(TextureName, nWidth, nHeight, Attribs);

			_SceneCamera.targetTexture = m_SceneTexture;
		}
	}

	public int GetRenderWidth()
	{
		return ( m_SceneTexture.width );
	}

	public int GetRenderHeight()
	{
		return ( m_SceneTexture.height );
	}

	public RenderTextureFormat GetRenderFormat()
	{
		return ( m_SceneTexture.format );
	}

	public RenderTexWrapper.AntiAlias GetRenderAntiAliasing()
	{
		return m_SceneTexture.antiAliasing;
	}

	/// <summary>
	/// A simple OnPreRender pass that can be attached to the camera
	/// this resides over to blit the scene texture onto the final
	/// framebuffer.
	/// </summary>
	public void OnPreRender()
	{
		if (_SceneCamera == null)
		{
			return;
		}

		// If the user forgot to set the upscale material, skip the process
		// and just show the camera directly to the screen
		if (m_Material == null)
			return;

		// If the scene texture hasn't been allocated, skip the process
		// and just show the camera directly to the screen
		if (!m_SceneTexture.IsAllocated())
			return;

		// The active render target is restored in finally, so later rendering is unaffected even
		// if drawing throws.
		RenderTexture old = RenderTexture.active;
		try
		{
			m_Material.mainTexture = m_SceneTexture;
			// This reverses the downscale to approximate the full output size, for example 1440 *
			// 4 / 3 = 1920. Truncation in LateUpdate can make it differ by a pixel.
			int nWidth = (m_SceneTexture.width * _ScaleDenominator) / _ScaleNumerator;
			int nHeight = (m_SceneTexture.height * _ScaleDenominator) / _ScaleNumerator;
			Vector4 vSceneSize = new Vector4
			(
				1.0f / (float)nWidth,
				1.0f / (float)nHeight,
				(float)nWidth,
				(float)nHeight
			);
			m_Material.SetVector("_OrigTex_TexelSize", vSceneSize);

			// The blit goes to this component's own camera target, and null means the screen. It
			// does not go to the scene camera, which now renders into m_SceneTexture.
			Graphics.SetRenderTarget(GetComponent<Camera>().targetTexture);

			GL.PushMatrix();
			// The orthographic 0..1 projection lets the quad below cover the whole target. Every
			// material pass is drawn over it in order.
			GL.LoadOrtho();

			for (int i= 0; i < m_Material.passCount; ++i)
			{
				m_Material.SetPass(i);
				GL.Begin( GL.QUADS );

				GL.TexCoord2(0, 1);
				GL.Vertex3(0, 1, 0.5f);
				GL.TexCoord2(1, 1);
				GL.Vertex3(1, 1, 0.5f);
				GL.TexCoord2(1, 0);
				GL.Vertex3(1, 0, 0.5f);
				GL.TexCoord2(0, 0);
				GL.Vertex3(0, 0, 0.5f);

				GL.End();
			}
			GL.PopMatrix();
		}
		finally
		{
			Graphics.SetRenderTarget(old);
		}
	}
}
