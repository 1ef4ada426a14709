using UnityEngine;

namespace HyperCasual.UI
{
    public static class UIExtensions
    {
        public enum HorizontalEdge
        {
            Left,
            Center,
            Right,
        }

        public enum VerticalEdge
        {
            Top,
            Center,
            Bottom,
        }

        public static Vector2 GetSize(this RectTransform transform)
        {
            return transform.rect.size;
        }

        /// <summary>
        /// Also callable on a plain Transform reference that holds a RectTransform.
        /// </summary>
        public static float GetWidth(this Transform transform)
        {
            return ((RectTransform)transform).rect.width;
        }

        public static float GetHeight(this Transform transform)
        {
            return ((RectTransform)transform).rect.height;
        }

        /// <summary>
        /// Pivot x 0 is the left edge, 1 the right edge, anything else the centre.
        /// </summary>
        public static HorizontalEdge GetHorizontalPivot(this RectTransform transform)
        {
            float x = transform.pivot.x;
            if (x == 0f)
            {
                return HorizontalEdge.Left;
            }
            if (x == 1f)
            {
                return HorizontalEdge.Right;
            }
            return HorizontalEdge.Center;
        }

        /// <summary>
        /// Pivot y 0 is the bottom edge, 1 the top edge, anything else the centre.
        /// </summary>
        public static VerticalEdge GetVerticalPivot(this RectTransform transform)
        {
            float y = transform.pivot.y;
            if (y == 0f)
            {
                return VerticalEdge.Bottom;
            }
            if (y == 1f)
            {
                return VerticalEdge.Top;
            }
            return VerticalEdge.Center;
        }

        public static void SetDeltaWidth(this RectTransform transform, float width)
        {
            transform.sizeDelta = new Vector2(width, transform.sizeDelta.y);
        }

        public static void SetDeltaHeight(this RectTransform transform, float height)
        {
            transform.sizeDelta = new Vector2(transform.sizeDelta.x, height);
        }
    }
}
