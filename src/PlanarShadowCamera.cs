/*
 * Supplies PlanarShadowCommon with this object's camera and a chosen light, then runs the base
 * Render before each camera render, in edit mode too.
 */
using UnityEngine;

/// <summary>
/// Planar Shadow in Unity - Step 2
/// </summary>
[RequireComponent(typeof(Camera))]
[AddComponentMenu("AlvaTra/Graphics/Planar Shadow Camera")]
[ExecuteInEditMode]
public class PlanarShadowCamera : PlanarShadowCommon
{
	[Header("The light to use for shadow generation")]
	public Light _ShadowLight = null;

	protected sealed override Camera GetCamera()
	{
		return GetComponent<Camera>();
	}

	protected sealed override Light GetLight()
	{
		if (_ShadowLight == null)
		{
			return null;
		}

		// Sanity check
		PlanarShadowCommon ShadowLightShadowCommon = _ShadowLight.GetComponent<PlanarShadowCommon>();
		// A light whose own PlanarShadowCommon is active and enabled is refused: an error is
		// logged and null returned, as when no light is set.
		if ((ShadowLightShadowCommon != null) && ShadowLightShadowCommon.isActiveAndEnabled)
		{
			Debug.LogError("Existing planar shadow component exists on light source!");
			return null;
		}

		return _ShadowLight;
	}

	void OnPreRender()
	{
		Render();
	}
}
