using UnityEngine;

namespace VirtualList
{
	/// <summary>
	/// Lays out fixed-size cells in rows top to bottom, as many columns as fit the content width
	/// (at least one).
	/// </summary>
	public class VirtualGridList : AbstractVirtualList
	{
		public RectOffset padding = new RectOffset();
		public Vector2 cellSize;
		public Vector2 spacing;

		protected override void OnInvalidate()
		{
			int rows = RowCount();
			float size = (float)padding.vertical + cellSize.y * rows + Mathf.Max(0, rows - 1) * spacing.y;

			scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
		}

		protected override void PositionCell(GameObject cell, int index)
		{
			var rt = cell.GetComponent<RectTransform>();
			rt.SetParent(scrollRect.content, false);

			int columns = ColumnCount();
			float y = (index / columns) * (cellSize.y + spacing.y) + padding.top;
			float x = (index % columns) * (cellSize.x + spacing.x) + padding.left;

			rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, y, cellSize.y);
			rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, x, cellSize.x);
		}

		/// <summary>
		/// Every cell of each row that touches the window.
		/// </summary>
		protected override Vector2 CalculateRawIndices(Rect window)
		{
			int columns = ColumnCount();
			float start = padding.top;
			float slotSize = cellSize.y + spacing.y;

			// The extra cell height keeps a row that is only partly visible at the bottom in range.
			int row0 = (int)((window.position.y - start) / slotSize);
			int row1 = (int)((window.position.y + window.size.y + cellSize.y - start) / slotSize);

			return new Vector2(row0 * columns, (row1 + 1) * columns - 1);
		}

		public override Vector2 GetCenteredScrollPosition(int index)
		{
			float itemY = (index / ColumnCount()) * (cellSize.y + spacing.y) + padding.top;
			float center = itemY - ((Viewport.rect.size.y - cellSize.y) * 0.5f);

			// Clamped so the list never scrolls past either end of the content.
			return new Vector2(0, Mathf.Clamp(center, 0, scrollRect.content.rect.size.y - Viewport.rect.size.y));
		}

		/// <summary>
		/// With a content 500 wide, padding 10 each side, cells 100 and spacing 20, 4 columns fit.
		/// </summary>
		private int ColumnCount()
		{
			float width = scrollRect.content.rect.size.x - padding.horizontal;
			return Mathf.Max(1, (int)((width + spacing.x) / (cellSize.x + spacing.x)));
		}

		private int RowCount()
		{
			int columns = ColumnCount();
			return (ItemCount() + columns - 1) / columns;
		}
	}
}
