// Stand-in for Unity's UnityEngine.Transform: parent/child hierarchy with local and world values (engine not rebuilt; see README "Stand-ins").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal virtual void CopyLocal(Transform o)
        {
            localPos = o.localPos; localRot = o.localRot; localScl = o.localScl;
        }

        internal void CopyFrom(Transform o)
        {
            CopyLocal(o);
            parentT = o.parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(o)] = this;
            children.AddRange(o.children);
            foreach (var c in children) c.parentT = this;
        }

        public Vector3 localPosition { get => localPos; set { localPos = value; Moved(); } }
        public Quaternion localRotation { get => localRot; set { localRot = value.normalized; Moved(); } }
        public Vector3 localScale { get => localScl; set { localScl = value; Moved(); } }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        // Bumped on every change, so physics can tell when game code moved a body through its transform.
        public int version { get; private set; }
        void Moved()
        {
            version++;
            foreach (var c in children) c.Moved();
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPos + localRot * Vector3.Scale(localScl, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = parentT == null ? p : parentT.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(localRot) * (v - localPos), localScl);
        }
        static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x != 0 ? a.x / s.x : 0, s.y != 0 ? a.y / s.y : 0, s.z != 0 ? a.z / s.z : 0);

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // Hierarchy
        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            SetParentRaw(p, worldPositionStays);
            Engine.Refresh(gameObject);
        }

        internal void SetParentRaw(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                localPos = p == null ? wp : p.InverseTransformPoint(wp);
                localRot = p == null ? wr : Quaternion.Inverse(p.rotation) * wr;
                localScl = p == null ? ws : Div(ws, p.lossyScale);
            }
            Moved();
        }
        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            var list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        // Direct children by name; "a/b" walks a path.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// Unity's enumerator reads children live by index, so detaching one mid-loop skips
        /// another; this copy visits each child present when the loop began.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}
