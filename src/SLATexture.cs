/*
 * Render texture wrapper that supplies fixed tables of allowed formats, read/write modes and depth
 * buffers to RenderTexWrapper. It also chooses mipmap handling when allocating. Allocate picks
 * trilinear filtering when mipmaps are requested and bilinear otherwise. It turns on automatic mip
 * generation only when SLAInfo.IsLowEnd() is true and records the result in mipMapType.
 */
using UnityEngine;

public class SLATexture : RenderTexWrapper
{
	public enum EMipMapType
	{
		NoMipMaps = 0,
		ManualMipMaps = 1,
		AutoMipMaps = 2,
	}

	protected override void GetFormats(out RenderTextureFormat[] o_aFormats)
	{
		o_aFormats = kFormats;
	}

	protected override void GetReadWriteModes(out RenderTextureReadWrite[] o_aReadWriteModes)
	{
		o_aReadWriteModes = kReadWriteModes;
	}

	protected override void GetDepths(out RenderTexWrapper.DepthBuffer[] o_aDepths)
	{
		o_aDepths = kDepths;
	}

	public EMipMapType mipMapType
	{
		get
		{
			return m_eMipMapType;
		}
	}

	/// <summary>
	/// Mipmaps requested on a low-end device give AutoMipMaps; requested elsewhere give
	/// ManualMipMaps; not requested gives NoMipMaps. mipMapType is only updated when the base
	/// allocation succeeds.
	/// </summary>
	public override bool Allocate(string i_strName, int i_nWidth, int i_nHeight, RenderTexWrapper.Attribs i_rAttribs)
	{
		RenderTexWrapper.Attribs rAttribs = new RenderTexWrapper.Attribs();
		RenderTexWrapper.Attribs.Copy(rAttribs, i_rAttribs);
		bool flag = SLAInfo.IsLowEnd();
		bool useMipMap = rAttribs.useMipMap;
		bool flag2 = useMipMap && flag;
		rAttribs.filterMode = ((!useMipMap) ? FilterMode.Bilinear : FilterMode.Trilinear);
		rAttribs.generateMips = flag2;
		if (!base.Allocate(i_strName, i_nWidth, i_nHeight, rAttribs))
		{
			return false;
		}
		if (useMipMap)
		{
			if (flag2)
			{
				m_eMipMapType = EMipMapType.AutoMipMaps;
			}
			else
			{
				m_eMipMapType = EMipMapType.ManualMipMaps;
			}
		}
		else
		{
			m_eMipMapType = EMipMapType.NoMipMaps;
		}
		return true;
	}

	/// <summary>
	/// Static tables handed to the base class by the Get overrides. Every SLATexture returns the
	/// same array instances.
	/// </summary>
	private static RenderTextureFormat[] kFormats = new RenderTextureFormat[]
	{
		RenderTextureFormat.ARGB32,
		RenderTextureFormat.Default
	};

	private static RenderTextureReadWrite[] kReadWriteModes = new RenderTextureReadWrite[]
	{
		RenderTextureReadWrite.Linear,
		RenderTextureReadWrite.Default
	};

	private static DepthBuffer[] kDepths = new DepthBuffer[]
	{
		DepthBuffer.None,
		DepthBuffer.Depth16,
		DepthBuffer.Depth24
	};

	private SLATexture.EMipMapType m_eMipMapType;
}
