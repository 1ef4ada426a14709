// Stand-in for Unity's UnityEngine.RectTransform: anchors, pivot, size and rect over a Transform (engine not rebuilt; see README "Stand-ins").
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {

        Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaV = new Vector2(100f, 100f), pivotV = new Vector2(0.5f, 0.5f);

        internal override void CopyLocal(Transform o)
        {
            base.CopyLocal(o);
            if (o is RectTransform r) { anchorMinV = r.anchorMinV; anchorMaxV = r.anchorMaxV; sizeDeltaV = r.sizeDeltaV; pivotV = r.pivotV; }
        }

        public Vector2 anchorMin { get => anchorMinV; set { Vector2 a = anchoredPosition; anchorMinV = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get => anchorMaxV; set { Vector2 a = anchoredPosition; anchorMaxV = value; anchoredPosition = a; } }
        public Vector2 pivot { get => pivotV; set => pivotV = value; }
        public Vector2 sizeDelta { get => sizeDeltaV; set => sizeDeltaV = value; }

        Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        // The point the anchors define in the parent's local space, relative to the parent's pivot.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                var a = new Vector2(Mathf.LerpUnclamped(anchorMinV.x, anchorMaxV.x, pivotV.x), Mathf.LerpUnclamped(anchorMinV.y, anchorMaxV.y, pivotV.y));
                return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
            }
        }

        public Vector2 anchoredPosition
        {
            // Stores localPosition, so resizing the parent shifts anchoredPosition here; Unity
            // keeps anchoredPosition and moves the child.
            get { Vector3 l = localPosition; return new Vector2(l.x, l.y) - AnchorReference; }
            set { Vector2 r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 size = sizeDeltaV + (anchorMaxV - anchorMinV) * new Vector2(pr.width, pr.height);
                return new Rect(-pivotV.x * size.x, -pivotV.y * size.y, size.x, size.y);
            }
        }



    }
}
