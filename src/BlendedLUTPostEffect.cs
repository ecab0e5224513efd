/*
 * Blends two colour lookup textures into one render texture with a shader and hands the result to
 * the multi-resolution scene under a keyword and a texture name. OnEnable builds the material and
 * the render target. Each call to Blend sets the shader parameters and blits into that target.
 * OnDisable frees both. While the component is inactive, Blend turns the scene's keyword off and
 * clears its texture instead of blending.
 */
using UnityEngine;
using Validation;

public class BlendedLUTPostEffect : MonoBehaviour
{
	[Required(1, "Blended LUT Post Effect missing multi res scene component", true, false)]
	public MultiResolutionScene multiResScene;
	[Required(1, "Blended LUT Post Effect missing blend shader", true, false)]
	public Shader blendShader;
	/// <summary>
	/// Holds the blend result and is created only when blendShader is set, so without a shader
	/// Blend always returns early. The same texture is reused on every call and passed to the scene
	/// by reference.
	/// </summary>
	private RenderTexture blendedLut;
	private Material blendMat;

	/// <summary>
	/// Blend enables this keyword and binds the texture under shaderParameterName after a
	/// successful blit. When the component is inactive it disables the keyword and binds null under
	/// that name.
	/// </summary>
	public string shaderKeyWord = "_COLORLUT_ON";
	public string shaderParameterName = "_ColorLUT_Tex";

	/// <summary>
	/// These static property handles are shared by every instance and are written onto each
	/// instance's own blendMat in Blend.
	/// </summary>
	static private ShaderProperty blend = new ShaderProperty("_blend");
	static private ShaderProperty one = new ShaderProperty("_one");
	static private ShaderProperty two = new ShaderProperty("_two");
	static private ShaderProperty cOne = new ShaderProperty("_lightenColorOne");
	static private ShaderProperty cTwo = new ShaderProperty("_lightenColorTwo");
	static private ShaderProperty con = new ShaderProperty("_contrast");
	static private ShaderProperty sat = new ShaderProperty("_saturation");
	static private ShaderProperty dark = new ShaderProperty("_darkening");

	/// <summary>
	/// The material and texture are created here and destroyed in OnDisable, so each enable/disable
	/// cycle allocates a fresh pair. The target has no depth buffer and no mips, and clamps at its
	/// edges, so samples near the border do not wrap.
	/// </summary>
	private void OnEnable()
	{
		if (blendShader != null)
		{
			blendMat = new Material(blendShader);
			blendMat.hideFlags = HideFlags.HideAndDontSave;

			blendedLut = new RenderTexture(1024, 32, 0, RenderTextureFormat.ARGB32);
			blendedLut.hideFlags = HideFlags.HideAndDontSave;
			blendedLut.generateMips = false;
			blendedLut.anisoLevel = 0;
			blendedLut.useMipMap = false;
			blendedLut.wrapMode = TextureWrapMode.Clamp;
		}
	}

	private void OnDisable()
	{
		ResourceAllocator.SafeDestroy(blendMat);
		blendMat = null;

		// The active render target is cleared before the texture is released, so the texture is
		// not the current target when it is destroyed.
		RenderTexture.active = null;

		if (blendedLut != null)
		{
			blendedLut.Release();
		}
		ResourceAllocator.SafeDestroy(blendedLut);
		blendedLut = null;

	}

	/// <summary>
	/// r is the blend factor between lutOne and lutTwo. Callers can invoke this every frame. After
	/// a successful call the scene samples blendedLut. If the component is disabled, the scene's
	/// LUT is switched off instead.
	/// </summary>
	public void Blend(float r, Texture lutOne, Texture lutTwo, float contrast, float saturation, float darkening, Color colorOne, Color colorTwo, bool applyContrast)
	{
		if (!isActiveAndEnabled)
		{
			if (multiResScene != null)
			{
				multiResScene.DisableKeyword(shaderKeyWord);
				multiResScene.SetTexture(shaderParameterName, null);
			}
			return;
		}

		// An active component can still lack its resources here, for example when blendShader was
		// null in OnEnable. In that case nothing is blitted and the scene keeps whatever keyword
		// state it had.
		if (multiResScene == null || blendMat == null || blendedLut == null) return;

		blend.SetFloat(blendMat, r);
		one.SetTexture(blendMat, lutOne);
		two.SetTexture(blendMat, lutTwo);
		cOne.SetColor(blendMat, colorOne);
		cTwo.SetColor(blendMat, colorTwo);
		// When applyContrast is false these three values are not written. The material keeps
		// whatever it last had: the values from an earlier call, or the shader defaults.
		if(applyContrast)
		{
			con.SetFloat(blendMat, contrast);
			sat.SetFloat(blendMat, saturation);
			dark.SetFloat(blendMat, darkening);
		}

		// The blit overwrites the whole target, so its previous contents are marked as not needing
		// to be preserved.
		blendedLut.DiscardContents();


		// lutOne goes in as the blit source as well as being bound to the shader as one. The
		// material writes the blended result into blendedLut.
		Graphics.Blit(lutOne, blendedLut, blendMat);

		// The keyword and texture are set only after the blit, so the scene never samples a target
		// that has not been filled this call.
		multiResScene.EnableKeyword(shaderKeyWord);
		multiResScene.SetTexture(shaderParameterName, blendedLut);
	}


}
