// Stand-in for Unity's 2D physics: box colliders as world-aligned boxes, ray/box casts against them, and trigger messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        // World-aligned box around the collider.
        public Bounds bounds { get { return WorldBounds(); } }

        internal abstract Bounds WorldBounds();

        internal bool Live
        {
            get { return this != null && enabled && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Bounds WorldBounds()
        {
            Vector3 scale = transform.lossyScale;
            Quaternion rot = transform.rotation;
            Vector3 centre = transform.position + rot * new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
            float hx = size.x * scale.x * 0.5f;
            float hy = size.y * scale.y * 0.5f;
            // the box spanned by the rotated corners
            Vector3 ax = rot * new Vector3(hx, 0f, 0f);
            Vector3 ay = rot * new Vector3(0f, hy, 0f);
            float ex = Math.Abs(ax.x) + Math.Abs(ay.x);
            float ey = Math.Abs(ax.y) + Math.Abs(ay.y);
            return new Bounds(new Vector3(centre.x, centre.y, transform.position.z), new Vector3(ex * 2f, ey * 2f, 0f));
        }
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1f;
        public Vector2 velocity;
        public float angularVelocity;

        /// <summary>
        /// Mass is taken as 1 here, and the change goes into velocity at once, with Force mode
        /// scaled by Time.deltaTime; Unity divides by the body's mass and applies the force during
        /// its next physics step.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
        }

        /// <summary>
        /// The body's inertia is ignored in this stub; Unity divides the torque by it.
        /// </summary>
        public void AddTorque(float torque)
        {
            angularVelocity += torque * Time.deltaTime * Mathf.Rad2Deg;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static HashSet<Pair> touching = new HashSet<Pair>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Cast(origin, Vector2.zero, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        /// <summary>
        /// The angle argument is ignored, so the swept box stays axis-aligned; Unity rotates the
        /// cast box by that angle.
        /// </summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, size, direction, distance, layerMask).ToArray();
        }

        // Sweeps a box of the given size (zero for a ray) and returns the hits nearest first.
        static List<RaycastHit2D> Cast(Vector2 origin, Vector2 size, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            foreach (Collider2D col in Colliders())
            {
                if ((layerMask & (1 << col.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = col.bounds;
                Vector2 min = (Vector2)b.min - size * 0.5f;
                Vector2 max = (Vector2)b.max + size * 0.5f;
                float enter;
                if (!Slab(origin.x, dir.x, min.x, max.x, 0f, distance, out enter) || !Slab(origin.y, dir.y, min.y, max.y, enter, distance, out enter))
                {
                    continue;
                }
                enter = Math.Max(enter, 0f);
                Vector2 at = origin + dir * enter;
                Vector2 point = new Vector2(Mathf.Clamp(at.x, b.min.x, b.max.x), Mathf.Clamp(at.y, b.min.y, b.max.y));
                hits.Add(new RaycastHit2D { collider = col, point = point, distance = enter });
            }
            hits.Sort((p, q) => p.distance.CompareTo(q.distance));
            return hits;
        }

        // Narrows [lo, hi] of the ray parameter to where the ray is inside [min, max] on one axis.
        static bool Slab(float o, float d, float min, float max, float lo, float hi, out float enter)
        {
            enter = lo;
            if (Math.Abs(d) < 1E-12f)
            {
                return o >= min && o <= max && lo <= hi;
            }
            float t0 = (min - o) / d;
            float t1 = (max - o) / d;
            if (t0 > t1)
            {
                float t = t0;
                t0 = t1;
                t1 = t;
            }
            lo = Math.Max(lo, t0);
            hi = Math.Min(hi, t1);
            enter = lo;
            return lo <= hi && hi >= 0f;
        }

        static List<Collider2D> Colliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D col in Object.FindObjectsOfType<Collider2D>())
            {
                if (col.Live)
                {
                    list.Add(col);
                }
            }
            return list;
        }

        // One frame of trigger contacts: enter on the first overlapping frame, stay on the following ones.
        internal static void Step()
        {
            List<Collider2D> cols = Colliders();
            Bounds[] boxes = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++)
            {
                boxes[i] = cols[i].bounds;
            }
            HashSet<Pair> now = new HashSet<Pair>();
            List<Pair> events = new List<Pair>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(boxes[i], boxes[j]))
                    {
                        Pair p = new Pair(a, b);
                        now.Add(p);
                        events.Add(p);
                    }
                }
            }
            HashSet<Pair> before = touching;
            touching = now;
            foreach (Pair p in events)
            {
                string message = before.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                if (p.a.Live && p.b.Live)
                {
                    p.a.gameObject.SendMessage(message, p.b);
                }
                if (p.a.Live && p.b.Live)
                {
                    p.b.gameObject.SendMessage(message, p.a);
                }
            }
        }

        static bool Overlap(Bounds p, Bounds q)
        {
            return p.min.x <= q.max.x && p.max.x >= q.min.x && p.min.y <= q.max.y && p.max.y >= q.min.y;
        }

        struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a;
            public readonly Collider2D b;

            public Pair(Collider2D a, Collider2D b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }

            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }
    }
}
