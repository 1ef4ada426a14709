// Stand-in for Unity's UnityEngine.Rigidbody and the 3D colliders (engine not rebuilt; see README "Stand-ins").
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    /// <summary>A body whose position and rotation are its transform's; Physics.Simulate moves it.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1f;
        public float drag;
        public RigidbodyConstraints constraints;
        // Forces added since the last step: as acceleration and as direct velocity change.
        internal Vector3 pendingAcceleration, pendingVelocityChange;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        // Applied at once, so the new position reads back straight away.
        public void MovePosition(Vector3 p) => transform.position = p;
        /// <summary>
        /// MoveRotation, like MovePosition, changes the transform at once, while Unity applies both
        /// during the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocityChange += force / mass; break;
                case ForceMode.VelocityChange: pendingVelocityChange += force; break;
            }
        }
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual Physics.Shape WorldShape() => default;
        // What the shape depends on besides the transform (for Physics' shape cache).
        internal virtual (Vector3, Vector3) Params() => default;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        internal override (Vector3, Vector3) Params() => (center, new Vector3(radius, 0f, 0f));
        internal override Physics.Shape WorldShape()
        {
            Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
            return Physics.Shape.Round(c, c, radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))));
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        public Vector3 center;
        internal override (Vector3, Vector3) Params() => (center, new Vector3(radius, height, direction));
        internal override Physics.Shape WorldShape()
        {
            Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
            float sx = Mathf.Abs(s.x), sy = Mathf.Abs(s.y), sz = Mathf.Abs(s.z);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float along = direction == 0 ? sx : direction == 2 ? sz : sy;
            float across = direction == 0 ? Mathf.Max(sy, sz) : direction == 2 ? Mathf.Max(sx, sy) : Mathf.Max(sx, sz);
            float r = radius * across, half = Mathf.Max(0f, height * along / 2f - r);
            Vector3 w = transform.rotation * axis * half;
            return Physics.Shape.Round(c - w, c + w, r);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
        internal override (Vector3, Vector3) Params() => (center, size);
        internal override Physics.Shape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            var he = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) / 2f;
            return Physics.Shape.Box(transform.TransformPoint(center), transform.rotation, he);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public float separation;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    /// <summary>What OnCollisionEnter receives: the other side of a contact.</summary>
    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
        public Rigidbody rigidbody;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// Unity returns the hit rigidbody's transform when there is one and the collider's only
        /// otherwise, while this stub always returns the collider's.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }
}
