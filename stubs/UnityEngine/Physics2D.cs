// Stand-in for the Unity engine's 2D physics (Rigidbody2D, colliders, WheelJoint2D, Physics2D): bodies move by velocity, gravity and wheel motors, box bounds meet, and trigger or collision messages follow.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 min;
        public Vector3 max;

        public Vector3 center => Vector3.Mul(Vector3.Add(min, max), 0.5f);

        /// <summary>
        /// Contains and Intersects look only at x and y; Unity's Bounds checks z as well.
        /// </summary>
        internal bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        internal bool Intersects(Bounds o) => min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Bounds bounds => WorldBounds(LocalMin, LocalMax);

        // The collider's rectangle in its own space: a unit square unless a box says otherwise.
        internal virtual Vector3 LocalMin => new Vector3(-0.5f, -0.5f);
        internal virtual Vector3 LocalMax => new Vector3(0.5f, 0.5f);

        // The box around the local rectangle's corners after the transform's scale, turn and place.
        internal Bounds WorldBounds(Vector3 localMin, Vector3 localMax)
        {
            Vector3[] corners =
            {
                localMin, new Vector3(localMin.x, localMax.y), localMax, new Vector3(localMax.x, localMin.y)
            };
            Vector3[] world = corners.Select(c => Vector3.Add(transform.position,
                Quaternion.Rotate(transform.rotation, Vector3.Scale(transform.LossyScale, c)))).ToArray();
            return new Bounds
            {
                min = new Vector3(world.Min(w => w.x), world.Min(w => w.y)),
                max = new Vector3(world.Max(w => w.x), world.Max(w => w.y))
            };
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Vector3 LocalMin => new Vector3(-size.x / 2, -size.y / 2);
        internal override Vector3 LocalMax => new Vector3(size.x / 2, size.y / 2);
    }

    public sealed class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        /// <summary>
        /// Simulate never reads this, so bodies do not turn; in Unity the body rotates at this many
        /// degrees a second.
        /// </summary>
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    // The body's wheel: its motor turns at motorSpeed degrees a second and rolls the body along.
    public sealed class WheelJoint2D : Behaviour
    {
        public bool useMotor { get; set; }
        public JointMotor2D motor { get; set; }
        public float wheelRadius { get; set; } = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// This value is fixed here; Unity's Physics2D.gravity can be set and only defaults to this
        /// value.
        /// </summary>
        public static Vector2 gravity => new Vector2(0f, -9.81f);

        // A ray with no direction is a hit test at its origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            new RaycastHit2D { collider = Colliders().FirstOrDefault(c => c.bounds.Contains(origin)) };

        static IEnumerable<Collider2D> Colliders() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled);

        internal static void Reset() => contacts.Clear();

        internal static void Simulate(float dt)
        {
            Collider2D[] colliders = Colliders().ToArray();
            foreach (Rigidbody2D body in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody2D>()).ToArray())
            {
                Vector2 v = body.velocity;
                WheelJoint2D[] wheels = body.gameObject.GetComponents<WheelJoint2D>();
                // The body's x velocity is set outright from the motor, and maxMotorTorque is not
                // used; in Unity the joint drives a connected body with torque up to
                // maxMotorTorque.
                if (wheels.Length > 0)
                {
                    WheelJoint2D driving = wheels.FirstOrDefault(w => w.enabled && w.useMotor);
                    // A wheel turning anticlockwise (positive speed) rolls the body to the left.
                    v.x = driving == null ? 0f : -driving.motor.motorSpeed * (float)System.Math.PI / 180f * driving.wheelRadius;
                }
                v.y += gravity.y * body.gravityScale * dt;
                body.velocity = v;
                body.position = new Vector2(body.position.x + v.x * dt, body.position.y + v.y * dt);

                foreach (Collider2D own in body.GetComponentsInChildren<Collider2D>())
                    foreach (Collider2D other in colliders)
                        if (BodyOf(other) != body) Touch(body, own, other);
            }
            // Overlaps that end are dropped without the OnTriggerExit2D or OnCollisionExit2D that
            // Unity sends.
            contacts.RemoveWhere(pair => pair.Item1 == null || pair.Item2 == null || !pair.Item1.bounds.Intersects(pair.Item2.bounds));
        }

        static Rigidbody2D BodyOf(Collider2D c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                if (body != null) return body;
            }
            return null;
        }

        // A new overlap sends the trigger or collision message to both sides; a collision also stops the body at the other's edge.
        static void Touch(Rigidbody2D body, Collider2D own, Collider2D other)
        {
            Bounds a = own.bounds, b = other.bounds;
            if (!a.Intersects(b) || !contacts.Add((own, other))) return;
            if (own.isTrigger || other.isTrigger)
            {
                SendTo(own, "OnTriggerEnter2D", other);
                SendTo(other, "OnTriggerEnter2D", own);
                return;
            }
            float pushX = a.center.x < b.center.x ? b.min.x - a.max.x : b.max.x - a.min.x;
            float pushY = a.center.y < b.center.y ? b.min.y - a.max.y : b.max.y - a.min.y;
            Vector2 v = body.velocity;
            if (System.Math.Abs(pushX) < System.Math.Abs(pushY))
            {
                body.position = new Vector2(body.position.x + pushX, body.position.y);
                v.x = 0f;
            }
            else
            {
                body.position = new Vector2(body.position.x, body.position.y + pushY);
                v.y = 0f;
            }
            body.velocity = v;
            SendTo(own, "OnCollisionEnter2D", new Collision2D { collider = other });
            SendTo(other, "OnCollisionEnter2D", new Collision2D { collider = own });
        }

        static void SendTo(Collider2D target, string message, object argument)
        {
            // Only enabled scripts get the message here; Unity also sends collision messages to
            // disabled MonoBehaviours.
            foreach (MonoBehaviour b in target.gameObject.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToArray())
                Engine.Send(b, message, argument);
        }
    }
}
