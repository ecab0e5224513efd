// Stand-in for the standard image-effect base class (UnityStandardAssets.ImageEffects.PostEffectsBase): every effect counts as supported.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
		protected bool isSupported = true;

		public virtual bool CheckResources()
		{
			return isSupported;
		}

		protected bool CheckSupport(bool needDepth)
		{
			isSupported = true;
			return true;
		}

		/// <summary>Reuses the given material when it already uses the shader, else makes one; null without a shader.</summary>
		protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
		{
			if (s == null)
			{
				enabled = false;
				return null;
			}
			if (m2Create != null && m2Create.shader == s)
			{
				return m2Create;
			}
			Material material = new Material(s);
			material.hideFlags = HideFlags.DontSave;
			return material;
		}

		protected void ReportAutoDisable()
		{
			Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
		}
	}
}
