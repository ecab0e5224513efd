// Stand-in for UnityEngine.Canvas, CanvasGroup and CanvasRenderer: UI drawing state, held but not drawn.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public int sortingOrder { get; set; }
		public Camera worldCamera { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		float mAlpha = 1f;

		public float alpha
		{
			get { return mAlpha; }
			set { mAlpha = Mathf.Clamp01(value); }
		}

		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public class CanvasRenderer : Component
	{
		/// <summary>
		/// Empty here; Unity applies the alpha to the renderer.
		/// </summary>
		public void SetAlpha(float alpha)
		{
		}
	}
}
