// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: a UI element's colour and material, not drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		static Material sDefaultMaterial;

		Material mMaterial;

		public Color color { get; set; } = Color.white;

		/// <summary>The material set on this element, or the shared default UI material when none is set.</summary>
		public virtual Material material
		{
			get
			{
				if (mMaterial != null)
				{
					return mMaterial;
				}
				if (sDefaultMaterial == null)
				{
					sDefaultMaterial = new Material((Shader)null);
					sDefaultMaterial.name = "Default UI Material";
				}
				return sDefaultMaterial;
			}
			set { mMaterial = value; }
		}

		/// <summary>This element's RectTransform; the plain Transform is swapped for one if needed.</summary>
		public RectTransform rectTransform
		{
			get
			{
				RectTransform rt = transform as RectTransform;
				return rt != null ? rt : gameObject.AddComponent<RectTransform>();
			}
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
