// Stand-in for the engine's physics: colliders and rigidbodies keep their settings as plain values;
// no simulation runs (nothing moves by physics). On the frame loop, 2D trigger messages are sent for
// colliders whose world-space bounds (axis-aligned) overlap. 2D queries with a zero direction are
// point queries (what the code uses them for): they return the enabled BoxCollider2D/PolygonCollider2D
// on the masked layers that contain the point; other directions find nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        /// <summary>The built-in layers, then the project's own named layers numbered from 8 in order of first use
        /// (the project's settings are not here).</summary>
        public static int NameToLayer(string layerName)
        {
            var i = names.IndexOf(layerName);
            if (i >= 0) return i;
            while (names.Count < 8) names.Add(null);
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
        public static int GetMask(params string[] layerNames)
        {
            var m = 0;
            foreach (var n in layerNames) { var l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public partial class Collider : Component
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public bool enabled { get; set; } = true;
    }

    public partial class CapsuleCollider : Collider
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public Vector3 center { get; set; }
    }

    public partial class Rigidbody : Component
    {
        [field: SerializeField] public bool isKinematic { get; set; }
    }

    public partial class Rigidbody2D : Component
    {
        [field: SerializeField] public bool isKinematic { get; set; }
    }

    public abstract partial class Collider2D : Behaviour
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public Vector2 offset { get; set; }
        /// <summary>The collider's shape in its own (local) space.</summary>
        internal abstract IEnumerable<Vector2> LocalPoints();
        internal abstract bool ContainsLocal(Vector2 p);
        public bool OverlapPoint(Vector2 point)
        {
            return isActiveAndEnabled && ContainsLocal((Vector2)transform.InverseTransformPoint(point) - offset);
        }
        public Bounds bounds
        {
            get
            {
                var pts = LocalPoints().Select(p => transform.TransformPoint(p + offset)).ToList();
                if (pts.Count == 0) return new Bounds(transform.position, Vector3.zero);
                var min = pts.Aggregate(Vector3.Min); var max = pts.Aggregate(Vector3.Max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
        internal override IEnumerable<Vector2> LocalPoints()
        {
            var h = size * 0.5f;
            return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
        }
        internal override bool ContainsLocal(Vector2 p) { return Mathf.Abs(p.x) <= size.x / 2 && Mathf.Abs(p.y) <= size.y / 2; }
    }

    public partial class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
        public int pathCount { get { return paths.Count; } set { while (paths.Count < value) paths.Add(new Vector2[0]); if (paths.Count > value) paths.RemoveRange(value, paths.Count - value); } }
        public void SetPath(int index, Vector2[] points) { paths[index] = (Vector2[])points.Clone(); }
        internal override IEnumerable<Vector2> LocalPoints() { return paths.SelectMany(p => p); }
        internal override bool ContainsLocal(Vector2 p)
        {
            var inside = false;
            foreach (var path in paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                        inside = !inside;
            return inside;
        }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        static IEnumerable<Collider2D> At(Vector2 point, int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point));
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            if (direction != Vector2.zero) return new RaycastHit2D[0];
            return At(origin, layerMask).Select(c => new RaycastHit2D { collider = c }).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>The pairs of colliders that touched at the last step.</summary>
        static List<(Collider2D a, Collider2D b)> touching = new List<(Collider2D, Collider2D)>();

        /// <summary>One step's trigger messages (the frame loop calls it): for each pair of enabled colliders of which
        /// one is a trigger and one has a Rigidbody2D (on its object or above; not the same one), OnTriggerEnter2D when
        /// their bounds start to overlap, OnTriggerStay2D while they do and OnTriggerExit2D when they part (or one is
        /// disabled or destroyed), to the scripts of both objects, each with the other collider.</summary>
        internal static void SendTriggers()
        {
            var live = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && c.isActiveAndEnabled).ToList();
            var now = new List<(Collider2D a, Collider2D b)>();
            for (var i = 0; i < live.Count; i++)
                for (var j = i + 1; j < live.Count; j++)
                    if ((live[i].isTrigger || live[j].isTrigger) && !ReferenceEquals(Body(live[i]), Body(live[j])) && Overlap(live[i].bounds, live[j].bounds))
                        now.Add((live[i], live[j]));
            var before = touching;
            touching = now;
            foreach (var pair in before) if (!now.Any(p => Same(p, pair))) Send("OnTriggerExit2D", pair);
            foreach (var pair in now) Send(before.Any(p => Same(p, pair)) ? "OnTriggerStay2D" : "OnTriggerEnter2D", pair);
        }

        static Rigidbody2D Body(Collider2D c) { return c.GetComponentInParent<Rigidbody2D>(); }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
        }

        static bool Same((Collider2D a, Collider2D b) p, (Collider2D a, Collider2D b) q)
        {
            return ReferenceEquals(p.a, q.a) && ReferenceEquals(p.b, q.b) || ReferenceEquals(p.a, q.b) && ReferenceEquals(p.b, q.a);
        }

        static void Send(string message, (Collider2D a, Collider2D b) pair)
        {
            foreach (var (to, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
                if (!to.gameObject.destroyed)
                    foreach (var script in to.gameObject.GetComponents<MonoBehaviour>()) EngineLoop.Send(script, message, other);
        }
    }
}
