// Stand-in for Unity's UnityEngine.Physics: a plain fixed-step simulation, contacts, trigger/collision messages, raycasts (engine not rebuilt; see README "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        // Solid pairs closer than this still count as touching (no new Enter); friction as Unity's default material.
        const float ContactSkin = 0.01f, Friction = 0.6f;

        sealed class ShapeCache { public int version = -1; public (Vector3, Vector3) param; public Shape shape; }
        static readonly ConditionalWeakTable<Collider, ShapeCache> shapes = new ConditionalWeakTable<Collider, ShapeCache>();
        static Collider[] colliders;
        static (int, float) collidersAt;

        // World shape, recomputed only when the transform (or a parent) or the collider's values changed.
        static Shape ShapeOf(Collider c) => ShapeOf(c, shapes.GetOrCreateValue(c));
        static Shape ShapeOf(Collider c, ShapeCache e)
        {
            int v = c.transform.version;
            var p = c.Params();
            if (v != e.version || p != e.param) { e.shape = c.WorldShape(); e.version = v; e.param = p; }
            return e.shape;
        }

        // Enabled colliders of active objects; the scene is searched once per step or frame.
        static IEnumerable<Collider> Colliders(bool refresh)
        {
            var at = (Time.frameCount, Time.time);
            if (refresh || colliders == null || at != collidersAt)
            {
                colliders = Object.FindObjectsOfType<Collider>();
                collidersAt = at;
            }
            return colliders.Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy);
        }

        static HashSet<(Collider, Collider)> lastTriggers = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> lastContacts = new HashSet<(Collider, Collider)>();

        /// <summary>One step: integrate bodies, resolve contacts, then send the Enter messages of new contacts.</summary>
        public static void Simulate(float step)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (!body.isKinematic)
                {
                    Vector3 v = body.velocity + body.pendingVelocityChange + body.pendingAcceleration * step;
                    if (body.useGravity) v += gravity * step;
                    if (body.drag > 0f) v *= 1f / (1f + body.drag * step);
                    body.velocity = v;
                    // Position constraints are never read, so a body also moves along axes that
                    // Unity's FreezePosition flags would hold fixed.
                    if (v.sqrMagnitude > 0f) body.transform.position += v * step;
                    // There is no angular drag, so spin never slows, while Unity damps it by the
                    // body's angularDrag, which is 0.05 by default.
                    Vector3 w = body.angularVelocity;
                    // Any single FreezeRotation bit stops all turning here, while Unity freezes
                    // only the axis that is named.
                    if (w.sqrMagnitude > 1e-8f && (body.constraints & RigidbodyConstraints.FreezeRotation) == 0)
                        body.transform.rotation = Quaternion.AngleAxis(w.magnitude * step * Mathf.Rad2Deg, w.normalized) * body.transform.rotation;
                }
                body.pendingAcceleration = body.pendingVelocityChange = Vector3.zero;
            }

            var cols = Colliders(true).ToArray();
            var bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            var caches = cols.Select(c => shapes.GetOrCreateValue(c)).ToArray();
            var triggers = new HashSet<(Collider, Collider)>();
            var contacts = new HashSet<(Collider, Collider)>();
            var messages = new List<Action>();
            for (int i = 0; i < cols.Length; i++)
            {
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Rigidbody ba = bodies[i], bb = bodies[j];
                    if ((ba == null && bb == null) || ba == bb) continue;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    bool dynA = ba != null && !ba.isKinematic, dynB = bb != null && !bb.isKinematic;
                    if (!trigger && !dynA && !dynB) continue;
                    // The layer collision matrix is not consulted, so pairs on layers that Unity
                    // would set to ignore each other still touch and get messages.
                    if (!Overlap(ShapeOf(cols[i], caches[i]), ShapeOf(cols[j], caches[j]), trigger ? 0f : ContactSkin, out Vector3 n, out float depth, out Vector3 point)) continue;
                    Collider a = cols[i], b = cols[j];
                    if (trigger)
                    {
                        triggers.Add((a, b));
                        if (!lastTriggers.Contains((a, b)))
                            messages.Add(() => { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); });
                        continue;
                    }
                    contacts.Add((a, b));
                    Vector3 va = dynA ? ba.velocity : Vector3.zero, vb = dynB ? bb.velocity : Vector3.zero;
                    if (!lastContacts.Contains((a, b)))
                    {
                        var ca = MakeCollision(a, b, bb, vb - va, point, n, depth);
                        var cb = MakeCollision(b, a, ba, va - vb, point, -n, depth);
                        messages.Add(() => { Send(a, "OnCollisionEnter", ca); Send(b, "OnCollisionEnter", cb); });
                    }
                    if (depth > 0f) Resolve(dynA ? ba : null, dynB ? bb : null, n, depth);
                }
            }
            // Only Enter messages are ever sent, and pairs that stay in contact or part get no
            // OnTriggerStay, OnTriggerExit, OnCollisionStay or OnCollisionExit as they would in
            // Unity.
            lastTriggers = triggers;
            lastContacts = contacts;
            foreach (var m in messages) m();
        }

        static Collision MakeCollision(Collider self, Collider other, Rigidbody otherBody, Vector3 relativeVelocity, Vector3 point, Vector3 normal, float depth)
        {
            return new Collision
            {
                gameObject = otherBody != null ? otherBody.gameObject : other.gameObject,
                collider = other,
                rigidbody = otherBody,
                relativeVelocity = relativeVelocity,
                contacts = new[] { new ContactPoint { point = point, normal = normal, separation = -depth, thisCollider = self, otherCollider = other } },
            };
        }

        // Sent to the collider's object and to its body's object, if that is another one.
        static void Send(Collider self, string message, object arg)
        {
            if (self == null) return;
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
            {
                if (go == null || !go.activeInHierarchy) continue;
                go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Pushes the dynamic side(s) out along n (from b to a) by mass, removes the approaching velocity and
        // brakes the sliding velocity by friction.
        static void Resolve(Rigidbody a, Rigidbody b, Vector3 n, float depth)
        {
            float wa = a != null ? 1f / Mathf.Max(a.mass, 1e-4f) : 0f, wb = b != null ? 1f / Mathf.Max(b.mass, 1e-4f) : 0f, w = wa + wb;
            if (w <= 0f) return;
            if (a != null) a.transform.position += n * (depth * wa / w);
            if (b != null) b.transform.position -= n * (depth * wb / w);
            Vector3 va = a != null ? a.velocity : Vector3.zero, vb = b != null ? b.velocity : Vector3.zero;
            float vn = Vector3.Dot(va - vb, n);
            if (vn >= 0f) return;
            float j = -vn / w;
            Vector3 vt = va - vb - n * vn;
            float slide = vt.magnitude;
            Vector3 impulse = n * j - (slide > 1e-6f ? vt * (Mathf.Min(slide / w, Friction * j) / slide) : Vector3.zero);
            // Contacts change only linear velocity, so an off-centre hit never adds spin as it
            // would in Unity.
            if (a != null) a.velocity += impulse * wa;
            if (b != null) b.velocity -= impulse * wb;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(origin, direction, out _, maxDistance, layerMask);

        /// <summary>Nearest solid collider on the masked layers along the ray; a ray starting inside a collider does not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude < 0.5f) return false;
            bool found = false;
            float best = maxDistance;
            foreach (var c in Colliders(false))
            {
                // Triggers are always skipped, while Unity's Raycast hits them by default because
                // Physics.queriesHitTriggers starts as true.
                if (c.isTrigger || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (Ray(origin, d, ShapeOf(c), out float t, out Vector3 n) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
                }
            }
            return found;
        }

        // A collider in world space: a segment with a radius (sphere, capsule) or an oriented box.
        internal struct Shape
        {
            public bool box;
            public Vector3 a, b;
            public float r;
            public Vector3 c, he, x, y, z;
            public float bound; // radius of a sphere around c holding the shape
            public static Shape Round(Vector3 a, Vector3 b, float r) => new Shape { a = a, b = b, r = r, c = (a + b) / 2f, bound = (b - a).magnitude / 2f + r };
            public static Shape Box(Vector3 c, Quaternion q, Vector3 he) => new Shape { box = true, c = c, he = he, x = q * Vector3.right, y = q * Vector3.up, z = q * Vector3.forward, bound = he.magnitude };
            public Vector3 Axis(int i) => i == 0 ? x : i == 1 ? y : z;
            public float Half(int i) => i == 0 ? he.x : i == 1 ? he.y : he.z;
            public Vector3 Local(Vector3 p) { Vector3 d = p - c; return new Vector3(Vector3.Dot(d, x), Vector3.Dot(d, y), Vector3.Dot(d, z)); }
            public Vector3 Closest(Vector3 p)
            {
                Vector3 l = Local(p);
                return c + x * Mathf.Clamp(l.x, -he.x, he.x) + y * Mathf.Clamp(l.y, -he.y, he.y) + z * Mathf.Clamp(l.z, -he.z, he.z);
            }
            public float Extent(Vector3 n) => he.x * Mathf.Abs(Vector3.Dot(x, n)) + he.y * Mathf.Abs(Vector3.Dot(y, n)) + he.z * Mathf.Abs(Vector3.Dot(z, n));
        }

        static float Comp(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l = ab.sqrMagnitude;
            return l < 1e-10f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        static void ClosestSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s, t;
            if (a < 1e-10f && e < 1e-10f) s = t = 0f;
            else if (a < 1e-10f) { s = 0f; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e < 1e-10f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                    s = den > 1e-10f ? Mathf.Clamp01((b * f - c * e) / den) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }

        /// <summary>Overlap test (true also for a gap below skin); n points from s2 to s1, depth is how far s1 must move along n to separate.</summary>
        internal static bool Overlap(Shape s1, Shape s2, float skin, out Vector3 n, out float depth, out Vector3 point)
        {
            n = Vector3.up; depth = 0f; point = s1.c;
            float reach = s1.bound + s2.bound + skin;
            if ((s1.c - s2.c).sqrMagnitude >= reach * reach) return false;
            if (!s1.box && !s2.box)
            {
                ClosestSegments(s1.a, s1.b, s2.a, s2.b, out Vector3 p1, out Vector3 p2);
                Vector3 d = p1 - p2;
                float dist = d.magnitude, rr = s1.r + s2.r;
                if (dist >= rr + skin) return false;
                if (dist > 1e-5f) n = d / dist;
                depth = rr - dist;
                point = p2 + n * s2.r;
                return true;
            }
            if (s1.box && !s2.box)
            {
                bool hit = Overlap(s2, s1, skin, out n, out depth, out point);
                n = -n;
                return hit;
            }
            if (!s1.box)
            {
                Vector3 p = s1.c;
                for (int k = 0; k < 4; k++) p = ClosestOnSegment(s2.Closest(p), s1.a, s1.b);
                Vector3 q = s2.Closest(p), d = p - q;
                float dist = d.magnitude;
                if (dist > 1e-5f)
                {
                    if (dist >= s1.r + skin) return false;
                    n = d / dist;
                    depth = s1.r - dist;
                    point = q;
                    return true;
                }
                // The segment reaches inside the box: leave through the nearest face.
                Vector3 l = s2.Local(p);
                int axis = 0;
                for (int i = 1; i < 3; i++)
                    if (s2.Half(i) - Mathf.Abs(Comp(l, i)) < s2.Half(axis) - Mathf.Abs(Comp(l, axis))) axis = i;
                n = s2.Axis(axis) * (Comp(l, axis) < 0f ? -1f : 1f);
                float low = Mathf.Min(Vector3.Dot(s1.a - s2.c, n), Vector3.Dot(s1.b - s2.c, n));
                depth = s2.Half(axis) - low + s1.r;
                point = p;
                return true;
            }
            // Box against box: separating axes.
            Vector3 centre = s1.c - s2.c;
            float best = float.MaxValue;
            for (int i = 0; i < 15; i++)
            {
                Vector3 L = i < 3 ? s1.Axis(i) : i < 6 ? s2.Axis(i - 3) : Vector3.Cross(s1.Axis((i - 6) / 3), s2.Axis((i - 6) % 3));
                if (L.sqrMagnitude < 1e-6f) continue;
                L = L.normalized;
                float dist = Vector3.Dot(centre, L), over = s1.Extent(L) + s2.Extent(L) - Mathf.Abs(dist);
                if (over <= -skin) return false;
                if (over < best) { best = over; n = dist < 0f ? -L : L; }
            }
            depth = best;
            // For two boxes the contact point is the midpoint of their centres, not a point on the
            // touching faces as Unity reports.
            point = (s1.c + s2.c) / 2f;
            return true;
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            if (cc < 0f || b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - Mathf.Sqrt(disc);
            return t >= 0f;
        }

        internal static bool Ray(Vector3 o, Vector3 d, Shape s, out float t, out Vector3 n)
        {
            t = float.MaxValue; n = Vector3.up;
            if (!s.box)
            {
                if ((o - ClosestOnSegment(o, s.a, s.b)).sqrMagnitude < s.r * s.r) return false;
                bool hit = false;
                if (RaySphere(o, d, s.a, s.r, out float ta) && ta < t) { t = ta; hit = true; }
                if (RaySphere(o, d, s.b, s.r, out float tb) && tb < t) { t = tb; hit = true; }
                Vector3 ab = s.b - s.a;
                float len = ab.magnitude;
                if (len > 1e-5f)
                {
                    Vector3 u = ab / len, m = o - s.a, dp = d - u * Vector3.Dot(d, u), mp = m - u * Vector3.Dot(m, u);
                    float A = Vector3.Dot(dp, dp), B = Vector3.Dot(mp, dp), C = Vector3.Dot(mp, mp) - s.r * s.r, disc = B * B - A * C;
                    if (A > 1e-8f && disc >= 0f)
                    {
                        float tc = (-B - Mathf.Sqrt(disc)) / A, h = Vector3.Dot(m + d * tc, u);
                        if (tc >= 0f && h >= 0f && h <= len && tc < t) { t = tc; hit = true; }
                    }
                }
                if (hit) n = (o + d * t - ClosestOnSegment(o + d * t, s.a, s.b)).normalized;
                return hit;
            }
            Vector3 lo = s.Local(o), ld = new Vector3(Vector3.Dot(d, s.x), Vector3.Dot(d, s.y), Vector3.Dot(d, s.z));
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0;
            float sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                float oi = Comp(lo, i), di = Comp(ld, i), h = s.Half(i);
                if (Mathf.Abs(di) < 1e-8f)
                {
                    if (Mathf.Abs(oi) > h) return false;
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = di > 0f ? -1f : 1f; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            t = tmin;
            n = s.Axis(axis) * sign;
            return true;
        }
    }
}
