using UnityEngine;

namespace VirtualList
{
	/// <summary>
	/// Lays out fixed-width columns left to right, each spanning the content height minus the
	/// vertical padding.
	/// </summary>
	public class VirtualHorizontalList : AbstractVirtualList
	{
		public RectOffset padding = new RectOffset();
		public float cellSize;
		public float spacing;

		protected override void OnInvalidate()
		{
			int cells = ItemCount();
			float size = (float)padding.horizontal + cellSize * cells + Mathf.Max(0, cells - 1) * spacing;

			scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
		}

		protected override void PositionCell(GameObject cell, int index)
		{
			var rt = cell.GetComponent<RectTransform>();
			rt.SetParent(scrollRect.content, false);

			float x = index * (cellSize + spacing) + padding.left;
			float y = padding.top;

			float h = scrollRect.content.rect.size.y - padding.vertical;

			rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, x, cellSize);
			rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, y, h);
		}

		protected override Vector2 CalculateRawIndices(Rect window)
		{
			float start = padding.left;
			float slotSize = cellSize + spacing;

			// The extra cellSize keeps a column that is only partly visible on the right in range.
			int index0 = (int)((window.position.x - start) / slotSize);
			int index1 = (int)((window.position.x + window.size.x + cellSize - start) / slotSize);

			return new Vector2(index0, index1);
		}

		/// <summary>
		/// Content scrolled right has a negative x, so the offset comes back negated.
		/// </summary>
		public override Vector2 GetCenteredScrollPosition(int index)
		{
			float itemX = index * (cellSize + spacing) + padding.left;
			float center = itemX - ((Viewport.rect.size.x - cellSize) * 0.5f);

			// Clamped so the list never scrolls past either end of the content.
			return new Vector2(-Mathf.Clamp(center, 0, scrollRect.content.rect.size.x - Viewport.rect.size.x), 0);
		}
	}
}
