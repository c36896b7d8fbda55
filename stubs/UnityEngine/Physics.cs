// Stand-in for the Unity engine (2D physics): circle and box colliders in world space, Raycast at a point, OverlapCircleAll, trigger messages.
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        /// <summary>
        /// The offset is added without the transform's rotation or scale, and radius and size are
        /// never scaled, unlike Unity.
        /// </summary>
        internal Vector2 center => (Vector2)transform.position + m_Offset;
        internal bool Active => enabled && Alive && gameObject.Live;
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    /// <summary>
    /// Empty here: no velocity, gravity or movement, and it plays no part in triggers.
    /// </summary>
    public class Rigidbody2D : Component { }

    public struct RaycastHit2D
    {
        private Collider2D m_Collider;
        internal RaycastHit2D(Collider2D collider) { m_Collider = collider; }
        public Collider2D collider => m_Collider;
    }

    public static class Physics2D
    {
        static List<(Collider2D a, Collider2D b)> touching = new List<(Collider2D, Collider2D)>();

        static List<Collider2D> ActiveColliders() => Engine.AllComponents().OfType<Collider2D>().Where(c => c.Active).ToList();

        /// <summary>
        /// direction is ignored: this returns the last active collider that contains origin, not
        /// the first hit along a ray as in Unity.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            new RaycastHit2D(ActiveColliders().LastOrDefault(c => Overlap(c, origin, 0f)));

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            ActiveColliders().Where(c => Overlap(c, point, radius)).ToArray();

        // Does collider c touch the circle (point, radius)?
        static bool Overlap(Collider2D c, Vector2 point, float radius)
        {
            var d = point - c.center;
            if (c is CircleCollider2D circle) return d.x * d.x + d.y * d.y <= (circle.radius + radius) * (circle.radius + radius);
            var box = (BoxCollider2D)c;
            float dx = System.Math.Max(System.Math.Abs(d.x) - box.size.x / 2, 0), dy = System.Math.Max(System.Math.Abs(d.y) - box.size.y / 2, 0);
            return dx * dx + dy * dy <= radius * radius;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (b is CircleCollider2D circle) return Overlap(a, b.center, circle.radius);
            if (a is CircleCollider2D) return Overlap(b, a);
            BoxCollider2D x = (BoxCollider2D)a, y = (BoxCollider2D)b;
            var d = x.center - y.center;
            return System.Math.Abs(d.x) <= (x.size.x + y.size.x) / 2 && System.Math.Abs(d.y) <= (x.size.y + y.size.y) / 2;
        }

        static bool Related(Transform a, Transform b)
        {
            for (var t = a; t is not null; t = t._parent) if (ReferenceEquals(t, b)) return true;
            for (var t = b; t is not null; t = t._parent) if (ReferenceEquals(t, a)) return true;
            return false;
        }

        // Once a frame: OnTriggerExit2D / OnTriggerEnter2D to both sides for pairs that stopped / started overlapping.
        // Colliders of one object or of an object and its ancestor never trigger each other (one body, as in Unity).
        internal static void StepTriggers()
        {
            // Every overlapping pair triggers here, without Unity's need for isTrigger and a
            // Rigidbody2D, and OnTriggerStay2D is never sent.
            var active = ActiveColliders();
            var now = new List<(Collider2D a, Collider2D b)>();
            for (int i = 0; i < active.Count; i++)
                for (int j = i + 1; j < active.Count; j++)
                    if (!Related(active[i].transform, active[j].transform) && Overlap(active[i], active[j])) now.Add((active[i], active[j]));
            var ended = touching.Where(p => !now.Any(q => Same(p, q))).ToList();
            var started = now.Where(p => !touching.Any(q => Same(p, q))).ToList();
            touching = now;
            foreach (var (a, b) in ended) { Notify(a, b, "OnTriggerExit2D"); Notify(b, a, "OnTriggerExit2D"); }
            foreach (var (a, b) in started) { Notify(a, b, "OnTriggerEnter2D"); Notify(b, a, "OnTriggerEnter2D"); }
        }

        static bool Same((Collider2D a, Collider2D b) p, (Collider2D a, Collider2D b) q) => ReferenceEquals(p.a, q.a) && ReferenceEquals(p.b, q.b);

        static void Notify(Collider2D self, Collider2D other, string message)
        {
            if (!self.Alive || !self.gameObject.Live) return;
            foreach (var mb in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (mb.awoken && mb.Alive) Engine.Send(mb, message, other);
        }

        internal static void Clear() => touching.Clear();
    }
}
