// Stand-in for Unity's UnityEngine.UI LayoutGroup and GridLayoutGroup, and UnityEngine.RectOffset (engine not rebuilt; see README "Stand-ins").
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Lays out its active RectTransform children once per frame (after Update), as Unity's layout rebuild does.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren { get; } = new List<RectTransform>();

        public virtual void CalculateLayoutInputHorizontal()
        {
            rectChildren.Clear();
            var self = (Transform)rectTransform;
            if (self == null) return;
            // Unlike Unity, which also skips children whose ILayoutIgnorer (such as a
            // LayoutElement) has ignoreLayout set, this stub collects every active RectTransform
            // child.
            for (int i = 0; i < self.childCount; i++)
                if (self.GetChild(i) is RectTransform rt && rt.gameObject.activeInHierarchy) rectChildren.Add(rt);
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected virtual void LateUpdate()
        {
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;

        /// <summary>
        /// Empty in this stub, whereas Unity's GridLayoutGroup computes its minimum and preferred
        /// height here for the layout system.
        /// </summary>
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() => SetCellsAlongAxis(0);
        public override void SetLayoutVertical() => SetCellsAlongAxis(1);

        int CellsPerRow()
        {
            int n = rectChildren.Count;
            if (constraint == Constraint.FixedColumnCount) return Mathf.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Mathf.Max(1, Mathf.CeilToInt(n / (float)Mathf.Max(1, constraintCount)));
            float width = rectTransform.rect.width - padding.horizontal;
            return Mathf.Max(1, Mathf.FloorToInt((width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
        }

        // Cells fill rows left to right from the upper-left corner inside the padding.
        void SetCellsAlongAxis(int axis)
        {
            int perRow = CellsPerRow();
            for (int i = 0; i < rectChildren.Count; i++)
            {
                var child = rectChildren[i];
                child.anchorMin = child.anchorMax = new Vector2(0f, 1f);
                Vector2 size = child.sizeDelta, pos = child.anchoredPosition;
                if (axis == 0)
                {
                    size.x = cellSize.x;
                    pos.x = padding.left + (i % perRow) * (cellSize.x + spacing.x) + cellSize.x * child.pivot.x;
                }
                else
                {
                    size.y = cellSize.y;
                    pos.y = -(padding.top + (i / perRow) * (cellSize.y + spacing.y) + cellSize.y * (1f - child.pivot.y));
                }
                child.sizeDelta = size;
                child.anchoredPosition = pos;
            }
        }
    }
}
