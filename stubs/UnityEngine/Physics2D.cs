// Stand-in for Unity's UnityEngine.Physics2D and Rigidbody2D: free bodies moved by gravity, forces and torque (engine not rebuilt; see README "Stand-ins").
namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public RigidbodyType2D bodyType;
        public float mass = 1f;
        public float inertia = 1f;
        public float gravityScale = 1f;
        public Vector2 velocity;
        /// <summary>Degrees per second, as in Unity.</summary>
        public float angularVelocity;
        internal Vector2 pendingForce;
        internal float pendingTorque;

        public Vector2 position
        {
            get => transform.position;
            set { var p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0f, 0f, value); }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else pendingForce += force;
        }
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) angularVelocity += torque / inertia * Mathf.Rad2Deg;
            else pendingTorque += torque;
        }
        /// <summary>A force off the body's centre also turns it.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
            Vector2 r = position - this.position;
            AddTorque(r.x * force.y - r.y * force.x, mode);
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        /// <summary>
        /// Bodies are only moved, and nothing collides, so no 2D contact or trigger messages are
        /// sent as they would be in Unity.
        /// </summary>
        public static void Simulate(float step)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                // Kinematic bodies stay put here, while in Unity a kinematic Rigidbody2D still
                // moves by its velocity.
                if (body.simulated && body.bodyType == RigidbodyType2D.Dynamic)
                {
                    body.velocity += (gravity * body.gravityScale + body.pendingForce / body.mass) * step;
                    body.angularVelocity += body.pendingTorque / body.inertia * Mathf.Rad2Deg * step;
                    body.position += body.velocity * step;
                    if (body.angularVelocity != 0f)
                        body.transform.rotation = Quaternion.Euler(0f, 0f, body.angularVelocity * step) * body.transform.rotation;
                }
                body.pendingForce = Vector2.zero;
                body.pendingTorque = 0f;
            }
        }
    }
}
