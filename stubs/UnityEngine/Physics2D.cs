// Stand-in for the Unity engine's 2D physics: overlap queries over the enabled colliders of
// active objects (circles exactly, boxes and polygons by their bounds), and the trigger and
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

        internal bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D circle) return OverlapsCircle(circle.Center, circle.WorldRadius);
            if (this is CircleCollider2D self) return other.OverlapsCircle(self.Center, self.WorldRadius);
            Bounds a = bounds, b = other.bounds;
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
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

        public void SetPath(int index, Vector2[] path) { points = path.ToArray(); }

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
                if (!mb.isActiveAndEnabled) continue;
                if (trigger) Engine.SendMessage(mb, "OnTrigger" + phase + "2D", other);
                else Engine.SendMessage(mb, "OnCollision" + phase + "2D", new Collision2D(other, self));
            }
        }
    }
}
