/// <summary>
/// Planar shadow texture object
/// </summary>
public class PlanarShadowTexture : RenderTexWrapper
{
	/**
	 * Render texture formats for shadow
	 */
	static UnityEngine.RenderTextureFormat[] kFormats =
	{
		UnityEngine.RenderTextureFormat.ARGB32,
		UnityEngine.RenderTextureFormat.Default
	};

	/**
	 * Render texture read/write settings
	 */
	static UnityEngine.RenderTextureReadWrite[] kReadWriteModes =
	{
		UnityEngine.RenderTextureReadWrite.Linear,
		UnityEngine.RenderTextureReadWrite.Default
	};

	/**
	 * Render texture depth settings
	 */
	static DepthBuffer[] kDepths =
	{
		DepthBuffer.None
	};

	/**
	 * @brief	Get the texture formats for planar shadows
	 * @param	o_aFormats - Output formats supported
	 */
	protected override void GetFormats( out UnityEngine.RenderTextureFormat[] o_aFormats )
	{
		o_aFormats = kFormats;
	}

	/**
	 * @brief	Get the read/write settings for planar shadows
	 * @param	o_aReadWriteModes - Output read/write modes
	 */
	protected override void GetReadWriteModes( out UnityEngine.RenderTextureReadWrite[] o_aReadWriteModes )
	{
		o_aReadWriteModes = kReadWriteModes;
	}

	/**
	 * @brief	Get the supported depth settings
	 * @param	o_aDepths - Output depth settings
	 */
	protected override void GetDepths( out DepthBuffer[] o_aDepths )
	{
		o_aDepths = kDepths;
	}

	/**
	 * Constructor
	 */
	public PlanarShadowTexture()
	{}
}
