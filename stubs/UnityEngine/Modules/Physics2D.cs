// Stand-in for UnityEngine's 2D physics (and the 3D gravity constant): Rigidbody2D integrates gravity,
// forces, impulses and velocity each frame (respecting body type and constraints); Box, Circle and
// Capsule colliders are overlap-tested each frame (rotated boxes and capsules as their world AABB,
// circles exactly) and the trigger and collision enter/exit messages go to the two colliders' objects.
// There is no contact response: bodies pass through each other.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
    }

    public sealed class PhysicsMaterial2D : Object
    {
        /// <summary>
        /// Unity's PhysicsMaterial2D carries friction and bounciness; this one carries nothing.
        /// With no contact response, a material assigned through sharedMaterial has no effect.
        /// </summary>
        public PhysicsMaterial2D() { }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        sealed class Contact { public Collider2D A, B; public bool Trigger; }

        /// <summary>Touching pairs, keyed by the two colliders' instance ids (lower first).</summary>
        static readonly Dictionary<(int, int), Contact> s_Contacts = new Dictionary<(int, int), Contact>();

        /// <summary>The frame of the last step; the engine ticks components just before it.</summary>
        internal static int LastStepFrame { get; private set; } = -1;

        internal static void Reset()
        {
            LastStepFrame = -1;
            s_Contacts.Clear();
            gravity = new Vector2(0, -9.81f);
            Physics.gravity = new Vector3(0, -9.81f, 0);
        }

        /// <summary>One step: moves the bodies, then sends enter messages for new overlaps and exit messages for ended ones.</summary>
        internal static void Simulate(float deltaTime)
        {
            LastStepFrame = Time.frameCount;
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(deltaTime);

            var colliders = new List<Collider2D>();
            var bodies = new List<Rigidbody2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled) { colliders.Add(c); bodies.Add(c.attachedRigidbody); }

            var shapes = new Collider2D.Shape[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) shapes[i] = colliders[i].WorldShape();

            var touching = new HashSet<(int, int)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Rigidbody2D ba = bodies[i], bb = bodies[j];
                    if (ba != null && ReferenceEquals(ba, bb)) continue;
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    bool eligible = trigger ? ba != null || bb != null : IsDynamic(ba) || IsDynamic(bb);
                    if (!eligible || !Collider2D.Overlap(shapes[i], shapes[j])) continue;
                    var key = Key(colliders[i], colliders[j]);
                    touching.Add(key);
                    if (s_Contacts.ContainsKey(key)) continue;
                    var contact = new Contact { A = colliders[i], B = colliders[j], Trigger = trigger };
                    s_Contacts[key] = contact;
                    Send(contact, true);
                }

            var ended = new List<(int, int)>();
            foreach (var pair in s_Contacts) if (!touching.Contains(pair.Key)) ended.Add(pair.Key);
            foreach (var key in ended)
            {
                var contact = s_Contacts[key];
                s_Contacts.Remove(key);
                Send(contact, false);
            }
        }

        static bool IsDynamic(Rigidbody2D b) => b != null && b.bodyType == RigidbodyType2D.Dynamic;

        static (int, int) Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        static void Send(Contact c, bool enter)
        {
            if (c.Trigger)
            {
                string m = enter ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                Deliver(c.A, m, c.B);
                Deliver(c.B, m, c.A);
            }
            else
            {
                string m = enter ? "OnCollisionEnter2D" : "OnCollisionExit2D";
                Deliver(c.A, m, new Collision2D(c.B, c.A));
                Deliver(c.B, m, new Collision2D(c.A, c.B));
            }
        }

        static void Deliver(Collider2D to, string method, object arg)
        {
            var go = to.gameObject;
            if (!Object.IsNull(to) && go != null) go.SendStandInMessage(method, arg);
        }
    }

    public sealed class Rigidbody2D : Component
    {
        RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        float m_Mass = 1f;
        Vector2 m_Force;

        public Vector2 velocity { get; set; }
        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public bool simulated { get; set; } = true;

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static) { velocity = Vector2.zero; angularVelocity = 0; }
            }
        }

        public bool isKinematic
        {
            get => m_BodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(value, 0.0001f); }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>Force: applied over the next step (acceleration force / mass). Impulse: velocity += force / mass now.
        /// Only dynamic bodies are moved by forces.</summary>
        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / m_Mass;
            else m_Force += force;
        }

        /// <summary>The velocity of the body at a world point: linear plus angular (about the body's position).</summary>
        public Vector2 GetPointVelocity(Vector2 point)
        {
            // r is measured from the transform position. Unity measures it from the body's world
            // centre of mass, which it derives from the colliders. Example: a body at (0,0) with
            // one box at offset (1,0) turns at 90 degrees per second, and we ask for the point
            // (1,0). Here w is about 1.571 and r is (1,0), giving (0, 1.571) on top of velocity.
            // In Unity the centre of mass is (1,0), so r is zero and only velocity is returned.
            Vector2 r = point - position;
            float w = angularVelocity * Mathf.Deg2Rad;
            return velocity + new Vector2(-w * r.y, w * r.x);
        }

        internal void Step(float dt)
        {
            var force = m_Force;
            m_Force = Vector2.zero;
            if (!simulated || m_BodyType == RigidbodyType2D.Static) return;
            var v = velocity;
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                v += (Physics2D.gravity * gravityScale + force / m_Mass) * dt;
                if (drag > 0) v *= 1f / (1f + dt * drag);
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) angularVelocity = 0;
            velocity = v;
            if (v != Vector2.zero)
            {
                var p = transform.position;
                transform.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
            }
            if (angularVelocity != 0) transform.rotation = Quaternion.Euler(0, 0, angularVelocity * dt) * transform.rotation;
        }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>A world shape: a circle or an axis-aligned box (centre and half size).</summary>
        internal struct Shape
        {
            public Vector2 Center, Half;
            public float Radius;
            public bool Circle;
        }

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent that has one.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>The world axis-aligned bounding box.</summary>
        public Bounds bounds
        {
            get
            {
                var s = WorldShape();
                var half = s.Circle ? new Vector2(s.Radius, s.Radius) : s.Half;
                return new Bounds(new Vector3(s.Center.x, s.Center.y, transform.position.z), new Vector3(half.x * 2, half.y * 2, 0));
            }
        }

        /// <summary>The collider's local half size (box and capsule) or radius (circle).</summary>
        internal virtual Vector2 LocalHalfSize => new Vector2(0.5f, 0.5f);
        internal virtual bool IsCircle => false;

        internal Shape WorldShape()
        {
            var t = transform;
            Vector3 scale = t.lossyScale;
            float sx = Mathf.Abs(scale.x), sy = Mathf.Abs(scale.y);
            float angle = t.eulerAngles.z * Mathf.Deg2Rad, cos = Mathf.Cos(angle), sin = Mathf.Sin(angle);
            var off = new Vector2(offset.x * scale.x, offset.y * scale.y);
            Vector3 p = t.position;
            var center = new Vector2(p.x + off.x * cos - off.y * sin, p.y + off.x * sin + off.y * cos);
            var local = LocalHalfSize;
            if (IsCircle) return new Shape { Center = center, Radius = local.x * Mathf.Max(sx, sy), Circle = true };
            float hx = local.x * sx, hy = local.y * sy;
            var half = new Vector2(Mathf.Abs(hx * cos) + Mathf.Abs(hy * sin), Mathf.Abs(hx * sin) + Mathf.Abs(hy * cos));
            return new Shape { Center = center, Half = half };
        }

        internal static bool Overlap(Shape a, Shape b)
        {
            if (a.Circle && b.Circle) return (a.Center - b.Center).magnitude < a.Radius + b.Radius;
            if (a.Circle || b.Circle)
            {
                Shape c = a.Circle ? a : b, box = a.Circle ? b : a;
                var closest = new Vector2(Mathf.Clamp(c.Center.x, box.Center.x - box.Half.x, box.Center.x + box.Half.x),
                                          Mathf.Clamp(c.Center.y, box.Center.y - box.Half.y, box.Center.y + box.Half.y));
                return box.Half.x > 0 && box.Half.y > 0 && (closest - c.Center).magnitude < c.Radius;
            }
            return Mathf.Abs(a.Center.x - b.Center.x) < a.Half.x + b.Half.x && Mathf.Abs(a.Center.y - b.Center.y) < a.Half.y + b.Half.y;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        internal override Vector2 LocalHalfSize => size * 0.5f;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 LocalHalfSize => new Vector2(radius, radius);
        internal override bool IsCircle => true;
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
        /// <summary>
        /// The capsule is overlap-tested as its full box, corners included. Near a corner it
        /// therefore starts touching earlier than Unity's capsule with rounded ends; for example, a
        /// small circle close to the corner of the 0.5 by 1 box counts here but not in Unity.
        /// </summary>
        internal override Vector2 LocalHalfSize => size * 0.5f;
    }

    /// <summary>What a collider's object is told about a collision: the other collider and body. gameObject is
    /// the other body's object (the other collider's when it has no body), as in Unity.</summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Collider2D otherCollider)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            rigidbody = collider.attachedRigidbody;
            otherRigidbody = otherCollider.attachedRigidbody;
            Vector2 v = rigidbody != null ? rigidbody.velocity : Vector2.zero;
            Vector2 ov = otherRigidbody != null ? otherRigidbody.velocity : Vector2.zero;
            relativeVelocity = v - ov;
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody { get; }
        public Rigidbody2D otherRigidbody { get; }
        public Vector2 relativeVelocity { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }
}
