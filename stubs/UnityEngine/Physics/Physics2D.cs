// Stand-in for the Unity engine (UnityEngine): small 2D physics (Rigidbody2D gravity, BoxCollider2D overlap, OnTriggerEnter2D / OnCollisionEnter2D). Draws nothing.

using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A body: gravity pulls it each frame and its velocity moves its transform.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }

        static Rigidbody2D() { Physics2DStep.Hook(); }

        /// <summary>Kept as a change of angularVelocity; nothing turns.</summary>
        public void AddTorque(float torque) { angularVelocity += torque; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        static Collider2D() { Physics2DStep.Hook(); }

        /// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>The world-space rectangle (x, y) of the shape.</summary>
        internal virtual Rect WorldRect => new Rect(transform.position.x, transform.position.y, 0f, 0f);
    }

    /// <summary>An axis-aligned box (rotation ignored), offset and size scaled by the transform.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Vector2 offset { get; set; }

        internal override Rect WorldRect
        {
            get
            {
                Vector3 s = transform.lossyScale, p = transform.position;
                float w = Mathf.Abs(size.x * s.x), h = Mathf.Abs(size.y * s.y);
                return new Rect(p.x + offset.x * s.x - w * 0.5f, p.y + offset.y * s.y - h * 0.5f, w, h);
            }
        }
    }

    public class Collision2D
    {
        /// <summary>As in Unity: the body on the receiving object's own side.</summary>
        public Rigidbody2D otherRigidbody { get; internal set; }
    }

    /// <summary>Steps the 2D bodies and reports new overlaps once a frame, before Update.</summary>
    internal static class Physics2DStep
    {
        static readonly Vector2 gravity = new Vector2(0f, -9.81f);
        static bool hooked;
        static HashSet<Rigidbody2D> lastBodies = new HashSet<Rigidbody2D>();
        static HashSet<(Collider2D, Collider2D)> lastPairs = new HashSet<(Collider2D, Collider2D)>();

        internal static void Hook()
        {
            if (hooked)
                return;
            hooked = true;
            EngineHost.BeforeUpdate += Step;
        }

        static void Step()
        {
            float dt = Time.deltaTime;
            var bodies = new HashSet<Rigidbody2D>(Object.FindObjectsOfType<Rigidbody2D>());
            foreach (Rigidbody2D rb in lastBodies)
                if (!bodies.Contains(rb) && rb != null)
                    rb.velocity = Vector2.zero;   // a body taken out of the scene loses its speed
            lastBodies = bodies;
            foreach (Rigidbody2D rb in bodies)
            {
                rb.velocity += gravity * dt;
                rb.transform.position += (Vector3)(rb.velocity * dt);
            }

            var colliders = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled)
                    colliders.Add(c);
            var pairs = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || !Overlaps(a.WorldRect, b.WorldRect))
                        continue;
                    pairs.Add((a, b));
                    if (!lastPairs.Contains((a, b)))
                        entered.Add((a, b));
                }
            }
            lastPairs = pairs;
            foreach (var (a, b) in entered)
            {
                if (a == null || b == null)
                    continue;
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter2D", b);
                    Send(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Send(a, "OnCollisionEnter2D", new Collision2D { otherRigidbody = a.attachedRigidbody });
                    Send(b, "OnCollisionEnter2D", new Collision2D { otherRigidbody = b.attachedRigidbody });
                }
            }
        }

        static bool Overlaps(Rect a, Rect b) =>
            a.xMin <= b.xMax && b.xMin <= a.xMax && a.yMin <= b.yMax && b.yMin <= a.yMax;

        /// <summary>To the scripts on the collider's object and, if elsewhere, on its body's object.</summary>
        static void Send(Collider2D c, string method, object arg)
        {
            Rigidbody2D rb = c.attachedRigidbody;
            ScriptMessage.Send(c.gameObject, method, arg);
            if (rb != null && rb.gameObject != c.gameObject)
                ScriptMessage.Send(rb.gameObject, method, arg);
        }
    }
}
