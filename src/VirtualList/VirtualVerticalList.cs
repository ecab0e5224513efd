/*
 * Vertical layout for AbstractVirtualList: rows of fixed height, separated by spacing and
 * surrounded by padding. It sizes the scroll content to fit every item, places each cell by its
 * index, turns a visible window into a range of row indices, and computes the scroll position that
 * centers a given row.
 */
using UnityEngine;

namespace VirtualList {
    public class VirtualVerticalList : AbstractVirtualList {
        public RectOffset padding;
        public float      cellSize;
        public float      spacing;

        protected override void OnInvalidate() {
            RecalculateSize();
        }

        private void RecalculateSize() {
            int      cells = ItemCount();
            // For example, padding 10 top and 10 bottom, cellSize 50, spacing 5 and 4 items give
            // 20 + 200 + 15 = 235; zero items give only the padding.
            float    size  = (float)padding.vertical + (float)this.cellSize * cells + Mathf.Max(0, cells - 1) * spacing;

            scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
        }

        protected override void PositionCell(GameObject cell, int index) {
            var             rt = cell.GetComponent<RectTransform>();
            rt.SetParent(scrollRect.content, false);

            // Row i starts padding.top + i * (cellSize + spacing) from the top, and its width is
            // the content width minus the horizontal padding.
            float           y = index * (cellSize + spacing) + padding.top;
            float           x = padding.left;

            float           w = scrollRect.content.rect.size.x - padding.horizontal;

            rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, y, cellSize);
            rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, x, w);
        }

        protected override Vector2 CalculateRawIndices(Rect window) {
            var             pos             = window.position;
            var             size            = window.size;

            var             start           = padding.top;
            var             virtualHeight   = pos.y - start;
            // Adding one cellSize takes in a row partly visible at the bottom. With top 0,
            // cellSize 50, spacing 10 and a window at y 120 of height 100, index0 = 120 / 60 = 2
            // and index1 = 270 / 60 = 4; nothing is clamped here.
            var             virtualMindHigh = pos.y + size.y + (float)cellSize - start;

            var             slotSize        = (float)cellSize + spacing;

            var             index0          = (int)(virtualHeight / slotSize);

            var             index1          = (int)(virtualMindHigh / slotSize);

            return new Vector2(index0, index1);
        }

        public override Vector2 GetCenteredScrollPosition(int index) {
            float           itemY = index * (cellSize + spacing) + padding.top;
            // Shifts the row to mid-viewport, then clamps the result to the scrollable range from
            // 0 to content height minus viewport height.
            float           center = itemY - ((Viewport.rect.size.y - cellSize) * 0.5f);

            return new Vector2(0, Mathf.Clamp(center, 0, scrollRect.content.rect.size.y - Viewport.rect.size.y));
        }
    }
}
