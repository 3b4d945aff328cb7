// Stand-in for the Unity engine (not Unity): 2D physics with circle and box colliders (boxes axis-aligned),
// velocities, push-out of solid bodies, trigger/collision messages, raycasts and overlap queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// mass is never read by this stub, so changing it has no effect, unlike Unity, where it
        /// sets how far a body gives way in a collision.
        /// </summary>
        public float mass = 1, drag, angularVelocity;
        public RigidbodyConstraints2D constraints;
        internal Vector2? moveTarget;
        public Vector2 position
        {
            get
            {
                if (destroyed) throw new MissingReferenceException("The object of type 'Rigidbody2D' has been destroyed but you are still trying to access it.");
                return transform.position;
            }
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        public void MovePosition(Vector2 target) { moveTarget = target; }
    }

    public abstract class Collider2D : Behaviour
    {
        static int nextId;
        internal readonly int id = nextId++;
        public bool isTrigger;
        public Vector2 offset;
        internal Vector2 center => (Vector2)transform.position + offset;
        /// <summary>
        /// Only a Rigidbody2D on the collider's own object counts, unlike Unity, where a collider
        /// also belongs to a Rigidbody2D on a parent; a child collider with no body of its own is
        /// therefore treated here as a static wall.
        /// </summary>
        internal Rigidbody2D body => gameObject.GetComponent<Rigidbody2D>();
    }
    public class CircleCollider2D : Collider2D { public float radius = 0.5f; }
    public class BoxCollider2D : Collider2D { public Vector2 size = new Vector2(1, 1); }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 point { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool queriesStartInColliders = true;
        static CircleCollider2D probe;
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { queriesStartInColliders = true; contacts.Clear(); }

        static List<Collider2D> Colliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in Engine.objects)
                if (go.activeInHierarchy) foreach (Component c in go.components) if (c is Collider2D col && col.enabled) list.Add(col);
            return list;
        }

        // The vector that moves a out of b, or null when they do not overlap.
        static Vector2? Penetration(Collider2D a, Collider2D b)
        {
            if (a is BoxCollider2D && b is CircleCollider2D) return -Penetration(b, a);
            Vector2 ca = a.center, cb = b.center;
            if (a is CircleCollider2D circle)
            {
                float r = circle.radius;
                if (b is CircleCollider2D other)
                {
                    Vector2 d = ca - cb;
                    float depth = r + other.radius - d.magnitude;
                    if (depth <= 0) return null;
                    return (d.magnitude > 1e-5f ? d.normalized : Vector2.up) * depth;
                }
                Vector2 h = ((BoxCollider2D)b).size / 2;
                Vector2 closest = new Vector2(Mathf.Clamp(ca.x, cb.x - h.x, cb.x + h.x), Mathf.Clamp(ca.y, cb.y - h.y, cb.y + h.y));
                Vector2 away = ca - closest;
                if (away.magnitude > 1e-5f) return away.magnitude < r ? away.normalized * (r - away.magnitude) : (Vector2?)null;
                return AxisOut(ca - cb, h + new Vector2(r, r));
            }
            Vector2 ha = ((BoxCollider2D)a).size / 2, hb = ((BoxCollider2D)b).size / 2;
            return AxisOut(ca - cb, ha + hb);
        }
        static Vector2? AxisOut(Vector2 d, Vector2 reach)
        {
            float ox = reach.x - Mathf.Abs(d.x), oy = reach.y - Mathf.Abs(d.y);
            if (ox <= 0 || oy <= 0) return null;
            return ox < oy ? new Vector2(d.x < 0 ? -ox : ox, 0) : new Vector2(0, d.y < 0 ? -oy : oy);
        }
        static bool Contains(Collider2D c, Vector2 p)
        {
            Vector2 d = p - c.center;
            if (c is CircleCollider2D circle) return d.magnitude < circle.radius;
            Vector2 h = ((BoxCollider2D)c).size / 2;
            return Mathf.Abs(d.x) < h.x && Mathf.Abs(d.y) < h.y;
        }

        internal static void Step(float dt)
        {
            List<Collider2D> all = Colliders();
            List<Collider2D> statics = all.FindAll(c => !c.isTrigger && c.body == null);
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
            void touch(Collider2D a, Collider2D b)
            {
                var key = a.id < b.id ? (a, b) : (b, a);
                if (now.Add(key) && !contacts.Contains(key)) entered.Add(key);
            }
            foreach (GameObject go in Engine.objects.ToArray())
            {
                Rigidbody2D rb = go.activeInHierarchy ? go.GetComponent<Rigidbody2D>() : null;
                if (rb == null) continue;
                // Each body moves only by its velocity or its MovePosition target, with no
                // gravity, whereas Unity pulls dynamic bodies down by default.
                Vector2 pos = rb.position, next = rb.moveTarget ?? pos + rb.velocity * dt;
                rb.moveTarget = null;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) next.x = pos.x;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) next.y = pos.y;
                // small steps, each pushed out of walls, so a body never passes through one
                List<Collider2D> solid = all.FindAll(c => c.gameObject == go && !c.isTrigger);
                int steps = solid.Count == 0 ? 1 : Math.Max(1, (int)Math.Ceiling((next - pos).magnitude / 0.1f));
                for (int i = 0; i < steps; i++)
                {
                    rb.position += (next - pos) / steps;
                    foreach (Collider2D c in solid)
                        foreach (Collider2D wall in statics)
                        {
                            Vector2? push = Penetration(c, wall);
                            if (push == null) continue;
                            Shift(rb, push.Value);
                            touch(c, wall);
                        }
                }
                if (rb.drag > 0) rb.velocity *= 1 / (1 + dt * rb.drag);
                if ((rb.constraints & RigidbodyConstraints2D.FreezeRotation) == 0) rb.transform.Rotate(new Vector3(0, 0, rb.angularVelocity * dt));
            }

            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = a.body, rb = b.body;
                    if (a.gameObject == b.gameObject || (ra == null && rb == null)) continue;
                    Vector2? push = Penetration(a, b);
                    if (push == null) continue;
                    touch(a, b);
                    if (a.isTrigger || b.isTrigger) continue;
                    // Two bodies split the push evenly whatever their masses.
                    float share = ra == null || rb == null ? 1 : 0.5f;
                    Shift(ra, push.Value * share);
                    Shift(rb, -push.Value * share);
                }
            contacts = now;
            foreach (var (a, b) in entered)
            {
                if (!Touching(a) || !Touching(b)) continue;
                bool trigger = a.isTrigger || b.isTrigger;
                Deliver(a.gameObject, trigger, b);
                if (Touching(a) && Touching(b)) Deliver(b.gameObject, trigger, a);
            }
        }
        static void Shift(Rigidbody2D rb, Vector2 delta)
        {
            if (rb == null) return;
            if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) delta.x = 0;
            if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) delta.y = 0;
            rb.position += delta;
            // the contact stops the motion into it
            Vector2 n = delta.normalized;
            float into = rb.velocity.x * n.x + rb.velocity.y * n.y;
            if (into < 0) rb.velocity -= n * into;
        }
        static bool Touching(Collider2D c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;
        /// <summary>
        /// Only enter messages are delivered, unlike Unity, which also sends OnTriggerStay2D,
        /// OnTriggerExit2D, OnCollisionStay2D and OnCollisionExit2D.
        /// </summary>
        static void Deliver(GameObject go, bool trigger, Collider2D other)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && go.activeInHierarchy)
                {
                    if (trigger) Engine.Send(mb, "OnTriggerEnter2D", other);
                    else Engine.Send(mb, "OnCollisionEnter2D", new Collision2D { collider = other });
                }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = new RaycastHit2D { distance = distance };
            if (direction.magnitude < 1e-6f) return new RaycastHit2D();
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                bool inside = Contains(c, origin);
                if (inside && !queriesStartInColliders) continue;
                float t = inside ? 0 : RayDistance(c, origin, d);
                if (t >= 0 && t < best.distance) best = new RaycastHit2D { collider = c, distance = t, point = origin + d * t };
            }
            return best.collider == null ? new RaycastHit2D() : best;
        }
        static float RayDistance(Collider2D c, Vector2 o, Vector2 d)
        {
            Vector2 m = o - c.center;
            if (c is CircleCollider2D circle)
            {
                float b = m.x * d.x + m.y * d.y, q = m.x * m.x + m.y * m.y - circle.radius * circle.radius, disc = b * b - q;
                if (disc < 0) return -1;
                return -b - Mathf.Sqrt(disc);
            }
            Vector2 h = ((BoxCollider2D)c).size / 2;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float mo = axis == 0 ? m.x : m.y, dd = axis == 0 ? d.x : d.y, he = axis == 0 ? h.x : h.y;
                if (Mathf.Abs(dd) < 1e-6f) { if (Mathf.Abs(mo) > he) return -1; continue; }
                float t1 = (-he - mo) / dd, t2 = (he - mo) / dd;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            return tMin <= tMax && tMax >= 0 ? tMin : -1;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            List<Collider2D> hits = new List<Collider2D>();
            if (probe == null)
            {
                GameObject go = new GameObject("probe");
                Engine.objects.Remove(go);
                probe = go.AddComponent<CircleCollider2D>();
            }
            CircleCollider2D circle = probe;
            circle.radius = radius;
            circle.transform.position = point;
            foreach (Collider2D c in Colliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && (Penetration(circle, c) != null || Contains(c, point))) hits.Add(c);
            return hits.ToArray();
        }
    }
}
