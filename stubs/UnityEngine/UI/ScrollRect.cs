// Stand-in for UnityEngine.UI.ScrollRect: scroll state held as set; nothing scrolls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public Vector2 velocity { get; set; }
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
	}
}
