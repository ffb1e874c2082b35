// Stand-in for the Unity engine's 2D physics (UnityEngine: Rigidbody2D, Collider2D, BoxCollider2D,
// CircleCollider2D, Physics2D), plain: bodies integrate forces and torque into the Transform each fixed
// step; box and circle colliders (offset, scale, no rotation) send OnTriggerEnter2D/Stay2D/Exit2D to the
// objects of both colliders when one is a trigger and a body moves one of them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public float mass = 1;
        public float inertia = 1;
        public float drag;
        public float angularDrag = 0.05f;
        [field: SerializeField] public Vector2 velocity { get; set; }
        /// <summary>Degrees per second.</summary>
        [field: SerializeField] public float angularVelocity { get; set; }
        [NonSerialized] Vector2 mForce;
        [NonSerialized] float mTorque;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Degrees about z.</summary>
        public float rotation
        {
            get { return transform.rotation.zAngle; }
            set { transform.rotation = Quaternion.Euler(0, 0, value); }
        }

        public void AddForce(Vector2 force) { mForce += force; }

        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            mForce += force;
            Vector2 arm = position - this.position;
            mTorque += arm.x * force.y - arm.y * force.x;
        }

        internal void Integrate(float step)
        {
            // No gravity is applied in this stub, unlike Unity, where a Rigidbody2D falls by
            // Physics2D.gravity times its gravityScale every fixed step.
            velocity = (velocity + mForce / mass * step) * (1 / (1 + drag * step));
            angularVelocity = (angularVelocity + mTorque / inertia * Mathf.Rad2Deg * step) * (1 / (1 + angularDrag * step));
            position += velocity * step;
            rotation += angularVelocity * step;
            mForce = Vector2.zero;
            mTorque = 0;
        }
    }

    public class Collider2D : Behaviour
    {
        [field: SerializeField] public Vector2 offset { get; set; }
        [field: SerializeField] public bool isTrigger { get; set; }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal Vector2 center
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y);
            }
        }

        internal float scale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal Vector2 half { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f; } }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Physics2D
    {
        static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

        internal static void Simulate(float step)
        {
            foreach (Rigidbody2D body in Engine.Find(typeof(Rigidbody2D)).ToArray())
                body.Integrate(step);

            Collider2D[] colliders = Engine.Find(typeof(Collider2D)).Cast<Collider2D>().Where(c => c.enabled).ToArray();
            var now = new HashSet<Tuple<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    // Pairs where neither collider is a trigger are skipped and never pushed apart
                    // in this stub, unlike Unity, which resolves such contacts and sends
                    // OnCollisionEnter2D to both objects.
                    if ((a.isTrigger || b.isTrigger) && (bodyA || bodyB) && bodyA != bodyB && Overlap(a, b))
                        now.Add(Tuple.Create(a, b));
                }

            foreach (Tuple<Collider2D, Collider2D> pair in now)
                Notify(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (Tuple<Collider2D, Collider2D> pair in touching)
                if (!now.Contains(pair) && pair.Item1 && pair.Item2)
                    Notify(pair, "OnTriggerExit2D");
            touching = now;
        }

        static void Notify(Tuple<Collider2D, Collider2D> pair, string message)
        {
            pair.Item1.gameObject.SendMessage(message, pair.Item2);
            if (pair.Item2)
                pair.Item2.gameObject.SendMessage(message, pair.Item1);
        }

        /// <summary>
        /// Boxes and circles are tested here as if unrotated, unlike Unity, where both collider
        /// shapes turn with their Transform.
        /// </summary>
        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is BoxCollider2D && b is CircleCollider2D)
                return Overlap(b, a);
            Vector2 d = b.center - a.center;
            if (a is CircleCollider2D && b is CircleCollider2D)
                return d.magnitude < ((CircleCollider2D)a).radius * a.scale + ((CircleCollider2D)b).radius * b.scale;
            Vector2 hb = ((BoxCollider2D)b).half;
            if (a is BoxCollider2D)
            {
                Vector2 ha = ((BoxCollider2D)a).half;
                return Math.Abs(d.x) < ha.x + hb.x && Math.Abs(d.y) < ha.y + hb.y;
            }
            // Circle against box: the box's point nearest the circle's centre.
            Vector2 nearest = new Vector2(Mathf.Clamp(-d.x, -hb.x, hb.x), Mathf.Clamp(-d.y, -hb.y, hb.y));
            return (nearest + d).magnitude < ((CircleCollider2D)a).radius * a.scale;
        }
    }
}
