/*
 * A RenderTexWrapper subclass that answers the base class's format, read/write mode and depth
 * queries with fixed static arrays; MultiResolutionScene allocates one as its reduced-resolution
 * scene target.
 */
using UnityEngine;

public class MultiResolutionTexture : RenderTexWrapper
{
	private static RenderTextureFormat[] kFormats = new RenderTextureFormat[]
	{
		RenderTextureFormat.RGB565,
		RenderTextureFormat.ARGB1555,
		RenderTextureFormat.ARGB4444,
		RenderTextureFormat.Default,
	};

	// Linear RT is only available in linear color space.
	private static RenderTextureReadWrite[] kReadWriteModes = new[] { RenderTextureReadWrite.Default };

	private static DepthBuffer[] kDepths = new[]
	{
		DepthBuffer.Depth16,
		DepthBuffer.Depth24,
		DepthBuffer.None,
	};

	protected override void GetFormats(out RenderTextureFormat[] o_aFormats)
	{
		// Hands out the shared static array itself, so any writes into it would change the list
		// for every instance.
		o_aFormats = kFormats;
	}

	protected override void GetReadWriteModes(out RenderTextureReadWrite[] o_aReadWriteModes)
	{
		o_aReadWriteModes = kReadWriteModes;
	}

	protected override void GetDepths(out DepthBuffer[] o_aDepths)
	{
		o_aDepths = kDepths;
	}
}
