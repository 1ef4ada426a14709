// Stand-in for Unity's UnityEngine.UI.ScrollRect: a content rect moved by drags and by normalizedPosition (engine not rebuilt; see README "Stand-ins").
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        /// <summary>Content speed in pixels per second, from the last drag step.</summary>
        public Vector2 velocity { get; set; }
        Vector2 m_Normalized;

        RectTransform viewRect => viewport != null ? viewport : transform as RectTransform;

        // How far the content reaches past the view on each axis (0 when it fits).
        Vector2 Hidden()
        {
            if (content == null || viewRect == null) return Vector2.zero;
            Vector2 c = content.rect.size, v = viewRect.rect.size;
            return new Vector2(Mathf.Max(0f, c.x - v.x), Mathf.Max(0f, c.y - v.y));
        }

        /// <summary>(0,0) shows the content's left/bottom end, (1,1) its right/top end.</summary>
        public Vector2 normalizedPosition
        {
            get => m_Normalized;
            set
            {
                if (m_Normalized == value) return;
                m_Normalized = value;
                if (content != null)
                {
                    Vector2 h = Hidden(), p = content.anchoredPosition;
                    if (h.x > 0f) p.x = -h.x * value.x;
                    if (h.y > 0f) p.y = h.y * (1f - value.y);
                    content.anchoredPosition = p;
                }
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            velocity = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Vector2 h = Hidden(), d = eventData.delta, n = m_Normalized;
            if (!horizontal) d.x = 0f;
            if (!vertical) d.y = 0f;
            if (h.x > 0f) n.x -= d.x / h.x;
            if (h.y > 0f) n.y -= d.y / h.y;
            float dt = Time.unscaledDeltaTime;
            if (dt > 0f) velocity = d / dt;
            normalizedPosition = n;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
