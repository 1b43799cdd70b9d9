// Stand-in for the Unity engine's 2D physics: overlap queries over the enabled colliders of
// active objects (circles and polygons by their shapes, others by their bounds), and the trigger and
// collision Enter/Stay/Exit messages between overlapping colliders, one of which has a body.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public bool useFullKinematicContacts;
        public CollisionDetectionMode2D collisionDetectionMode;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>
        /// Unity uses a collider's own shape here, but this stub tests every collider other than a
        /// circle or a polygon by its axis-aligned bounds, so a rotated box reaches wider than it
        /// does in Unity.
        /// </summary>
        internal Vector2 Center { get { return transform.TransformPoint(offset); } }

        /// <summary>World-space bounds of the shape.</summary>
        public abstract Bounds bounds { get; }

        internal virtual bool OverlapsCircle(Vector2 point, float radius)
        {
            Bounds b = bounds;
            float dx = Math.Max(b.min.x - point.x, Math.Max(0f, point.x - b.max.x));
            float dy = Math.Max(b.min.y - point.y, Math.Max(0f, point.y - b.max.y));
            return dx * dx + dy * dy <= radius * radius;
        }

        /// <summary>The shape's corners in world space: the corners of its bounds.</summary>
        internal virtual Vector2[] Outline
        {
            get
            {
                Bounds b = bounds;
                return new[] { new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.min.y), new Vector2(b.max.x, b.max.y), new Vector2(b.min.x, b.max.y) };
            }
        }

        internal bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D circle) return OverlapsCircle(circle.Center, circle.WorldRadius);
            if (this is CircleCollider2D self) return other.OverlapsCircle(self.Center, self.WorldRadius);
            Vector2[] a = Outline, b = other.Outline;
            if (a.Any(p => Inside(b, p)) || b.Any(p => Inside(a, p))) return true;
            for (int i = 0; i < a.Length; i++)
            {
                for (int j = 0; j < b.Length; j++)
                {
                    if (Crosses(a[i], a[(i + 1) % a.Length], b[j], b[(j + 1) % b.Length])) return true;
                }
            }
            return false;
        }

        internal static bool Inside(Vector2[] polygon, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                if ((polygon[i].y > p.y) != (polygon[j].y > p.y)
                    && p.x < (polygon[j].x - polygon[i].x) * (p.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        internal static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float t = ab.sqrMagnitude == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return (p - (a + ab * t)).magnitude;
        }

        private static bool Crosses(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float Side(Vector2 o, Vector2 p, Vector2 q) => (p.x - o.x) * (q.y - o.y) - (p.y - o.y) * (q.x - o.x);
            return Side(a, b, c) * Side(a, b, d) < 0f && Side(c, d, a) * Side(c, d, b) < 0f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        public override Bounds bounds { get { return new Bounds(Center, new Vector3(WorldRadius * 2f, WorldRadius * 2f, 0f)); } }

        internal override bool OverlapsCircle(Vector2 point, float r)
        {
            float reach = WorldRadius + r;
            return (Center - point).sqrMagnitude <= reach * reach;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        /// <summary>
        /// The index is ignored: the path always replaces all points, unlike Unity, which sets the
        /// path at that index of a collider that can hold several paths.
        /// </summary>
        public void SetPath(int index, Vector2[] path) { points = path.ToArray(); }

        internal override Vector2[] Outline
        {
            get { return points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray(); }
        }

        internal override bool OverlapsCircle(Vector2 point, float radius)
        {
            Vector2[] outline = Outline;
            if (outline.Length == 0) return false;
            if (Inside(outline, point)) return true;
            for (int i = 0; i < outline.Length; i++)
            {
                if (DistanceToSegment(point, outline[i], outline[(i + 1) % outline.Length]) <= radius) return true;
            }
            return false;
        }

        public override Bounds bounds
        {
            get
            {
                if (points.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(transform.TransformPoint(points[0] + offset), Vector3.zero);
                foreach (var p in points) b.Encapsulate(transform.TransformPoint(p + offset));
                return b;
            }
        }
    }

    public struct ContactFilter2D
    {
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Collider2D otherCollider)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
        }

        public Collider2D collider { get; private set; }
        public Collider2D otherCollider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        private static List<Collider2D> ActiveColliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return ActiveColliders().Where(c => c.OverlapsCircle(point, radius)).ToArray();
        }

        /// <summary>
        /// The contact filter is ignored, so every enabled collider counts, unlike Unity, which
        /// applies the filter's layers, depths and trigger setting.
        /// </summary>
        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            foreach (var other in ActiveColliders())
            {
                if (count >= results.Length) break;
                if (other == collider || !collider.Overlaps(other)) continue;
                results[count++] = other;
            }
            return count;
        }

        /// <summary>One physics step: Enter on a new overlap, Stay while it lasts, Exit when it
        /// ends or a collider is gone.</summary>
        internal static void Simulate()
        {
            List<Collider2D> colliders = ActiveColliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject) continue;
                    // isKinematic and useFullKinematicContacts are never read, so two kinematic
                    // bodies raise messages here, unlike Unity, which gives no contacts between
                    // them unless full kinematic contacts are on.
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (!a.Overlaps(b)) continue;
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(pair);
                }
            }
            foreach (var pair in now)
            {
                Send(pair, _contacts.Contains(pair) ? "Stay" : "Enter");
            }
            foreach (var pair in _contacts)
            {
                if (!now.Contains(pair)) Send(pair, "Exit");
            }
            _contacts = now;
        }

        private static void Send((Collider2D, Collider2D) pair, string phase)
        {
            Collider2D a = pair.Item1, b = pair.Item2;
            bool trigger = a.isTrigger || b.isTrigger;
            Deliver(a, b, trigger, phase);
            Deliver(b, a, trigger, phase);
        }

        private static void Deliver(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (!Object.IsAlive(self) || !Object.IsAlive(self.gameObject)) return;
            foreach (var mb in self.gameObject.GetComponents<MonoBehaviour>())
            {
                // Unity also sends collision and trigger messages to disabled MonoBehaviours; this
                // stub skips them.
                if (!mb.isActiveAndEnabled) continue;
                if (trigger) Engine.SendMessage(mb, "OnTrigger" + phase + "2D", other);
                else Engine.SendMessage(mb, "OnCollision" + phase + "2D", new Collision2D(other, self));
            }
        }
    }
}
