using UnityEngine;

/// <summary>
/// Owns one render texture. Each subclass lists its formats, read/write modes and depth buffers
/// in order of preference; Allocate creates the first combination the device accepts.
/// </summary>
public abstract class RenderTexWrapper
{
	/// <summary>
	/// Depth buffer bits; the values are handed to the render texture as they are.
	/// </summary>
	public enum DepthBuffer
	{
		None = 0,
		Depth16 = 16,
		Depth24 = 24,
	}

	/// <summary>
	/// Multi-sample count; the values are handed to the render texture as they are.
	/// </summary>
	public enum AntiAlias
	{
		AntiAliasOff = 1,
		AntiAlias2x = 2,
		AntiAlias4x = 4,
		AntiAlias8x = 8,
	}

	/// <summary>
	/// Texture settings requested on allocation.
	/// </summary>
	public class Attribs
	{
		public AntiAlias antiAliasing = AntiAlias.AntiAliasOff;
		public FilterMode filterMode = FilterMode.Bilinear;
		public bool useMipMap = false;
		public bool generateMips = false;

		public static void Copy(Attribs o_rDest, Attribs i_rSrc)
		{
			o_rDest.antiAliasing = i_rSrc.antiAliasing;
			o_rDest.filterMode = i_rSrc.filterMode;
			o_rDest.useMipMap = i_rSrc.useMipMap;
			o_rDest.generateMips = i_rSrc.generateMips;
		}
	}

	protected abstract void GetFormats(out RenderTextureFormat[] o_aFormats);

	protected abstract void GetReadWriteModes(out RenderTextureReadWrite[] o_aReadWriteModes);

	protected abstract void GetDepths(out DepthBuffer[] o_aDepths);

	/// <summary>
	/// Zero while nothing is allocated, so a size comparison always asks for a new texture.
	/// </summary>
	public int width
	{
		get
		{
			return (m_RenderTexture != null) ? m_RenderTexture.width : 0;
		}
	}

	public int height
	{
		get
		{
			return (m_RenderTexture != null) ? m_RenderTexture.height : 0;
		}
	}

	public RenderTextureFormat format
	{
		get
		{
			return (m_RenderTexture != null) ? m_RenderTexture.format : RenderTextureFormat.Default;
		}
	}

	public AntiAlias antiAliasing
	{
		get
		{
			return (m_RenderTexture != null) ? m_eAntiAliasing : AntiAlias.AntiAliasOff;
		}
	}

	public bool IsAllocated()
	{
		return m_RenderTexture != null;
	}

	public bool Allocate(string i_strName, int i_nWidth, int i_nHeight)
	{
		return Allocate(i_strName, i_nWidth, i_nHeight, new Attribs());
	}

	/// <summary>
	/// Releases any texture held before, then tries every format, read/write mode and depth
	/// buffer in the subclass's order until one creates. On failure nothing is held.
	/// </summary>
	public virtual bool Allocate(string i_strName, int i_nWidth, int i_nHeight, Attribs i_rAttribs)
	{
		Deallocate();

		RenderTextureFormat[] aFormats;
		RenderTextureReadWrite[] aReadWriteModes;
		DepthBuffer[] aDepths;
		GetFormats(out aFormats);
		GetReadWriteModes(out aReadWriteModes);
		GetDepths(out aDepths);

		foreach (RenderTextureFormat eFormat in aFormats)
		{
			if (!SystemInfo.SupportsRenderTextureFormat(eFormat))
			{
				continue;
			}

			foreach (RenderTextureReadWrite eReadWrite in aReadWriteModes)
			{
				foreach (DepthBuffer eDepth in aDepths)
				{
					RenderTexture rTexture = new RenderTexture(i_nWidth, i_nHeight, (int)eDepth, eFormat, eReadWrite);
					rTexture.name = i_strName;
					rTexture.hideFlags = HideFlags.HideAndDontSave;
					rTexture.antiAliasing = (int)i_rAttribs.antiAliasing;
					rTexture.filterMode = i_rAttribs.filterMode;
					rTexture.useMipMap = i_rAttribs.useMipMap;
					rTexture.generateMips = i_rAttribs.generateMips;
					if (rTexture.Create())
					{
						m_RenderTexture = rTexture;
						m_strName = i_strName;
						m_eAntiAliasing = i_rAttribs.antiAliasing;
						return true;
					}
					ResourceAllocator.SafeDestroy(rTexture);
				}
			}
		}

		return false;
	}

	public void Deallocate()
	{
		if (m_RenderTexture != null)
		{
			m_RenderTexture.Release();
			ResourceAllocator.SafeDestroy(m_RenderTexture);
			m_RenderTexture = null;
		}
	}

	/// <summary>
	/// Publishes the texture to every shader as a global under the name it was allocated with.
	/// </summary>
	public void SetShaderProperty()
	{
		if (m_RenderTexture != null)
		{
			Shader.SetGlobalTexture(m_strName, m_RenderTexture);
		}
	}

	/// <summary>
	/// Lets the wrapper stand wherever a render texture is expected; null while nothing is allocated.
	/// </summary>
	public static implicit operator RenderTexture(RenderTexWrapper i_rWrapper)
	{
		return (i_rWrapper != null) ? i_rWrapper.m_RenderTexture : null;
	}

	private RenderTexture m_RenderTexture;
	private string m_strName;
	private AntiAlias m_eAntiAliasing = AntiAlias.AntiAliasOff;
}
