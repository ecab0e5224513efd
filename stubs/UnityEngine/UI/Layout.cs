// Stand-in for UnityEngine.UI layout components: CanvasScaler, LayoutGroup, GridLayoutGroup; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
	}
}
