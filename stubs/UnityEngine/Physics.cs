// Stand-in for the Unity engine API: colliders, Rigidbody, trigger overlaps by bounds, raycasts, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool enabledFlag = true;
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
        public bool isTrigger;
        public Rigidbody attachedRigidbody
        {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody r = t.gameObject.rigidbody;
                    if (r != null) return r;
                }
                return null;
            }
        }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalExtents { get { return new Vector3(0.5f, 0.5f, 0.5f); } }

        public Bounds bounds
        {
            get {
                Transform t = transform;
                Quaternion r = t.rotation;
                Vector3 s = t.lossyScale, e = LocalExtents;
                Vector3 ax = r * new Vector3(s.x * e.x, 0f, 0f), ay = r * new Vector3(0f, s.y * e.y, 0f), az = r * new Vector3(0f, 0f, s.z * e.z);
                var ext = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(t.TransformPoint(LocalCenter), ext * 2f);
            }
        }

        internal bool Live { get { return !destroyed && enabledFlag && go.activeInHierarchy; } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            float d;
            // The ray is tested against the world-aligned box from bounds, not the collider's
            // shape, so it can hit the empty corners of a sphere or a rotated box; Unity's
            // Collider.Raycast tests the actual shape.
            bool hit = bounds.IntersectRay(ray, out d) && d <= distance;
            hitInfo = hit ? new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) } : new RaycastHit();
            return hit;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents { get { return size * 0.5f; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents
        {
            get {
                Vector3 s = transform.lossyScale;
                float k = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Vector3(radius * k / Nz(s.x), radius * k / Nz(s.y), radius * k / Nz(s.z));
            }
        }
        static float Nz(float v) { return v == 0f ? 1f : Mathf.Abs(v); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents
        {
            get {
                float h = Mathf.Max(radius, height * 0.5f);
                return new Vector3(direction == 0 ? h : radius, direction == 1 ? h : radius, direction == 2 ? h : radius);
            }
        }
    }

    /// <summary>
    /// This Rigidbody holds only the two flags, with no mass, velocity or forces; in Unity the
    /// physics simulation and gravity move non-kinematic bodies.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Coin", "Raj", "Invulnerability" };
            builtIn.CopyTo(names, 0);
        }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(), touchingNext = new HashSet<(Collider, Collider)>();
        static readonly List<(Collider c, Bounds b)> live = new List<(Collider, Bounds)>();

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { ignored[layer1, layer2] = ignored[layer2, layer1] = ignore; }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignored[layer1, layer2]; }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, -1); }

        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            RaycastHit hit;
            foreach (Collider c in Engine.colliders) {
                if (c.Live && (layerMask & (1 << c.go.layer)) != 0 && c.go.layer != 2 && c.Raycast(ray, out hit, distance)) hits.Add(hit);
            }
            return hits.ToArray();
        }

        internal static void Clear() { touching.Clear(); live.Clear(); }

        // Overlapping bounds of live colliders, at least one a trigger, send Enter/Stay/Exit to both objects.
        internal static void TriggerPass()
        {
            live.Clear();
            foreach (Collider c in Engine.colliders) if (c.Live) live.Add((c, c.bounds));
            live.Sort((a, b) => a.b.min.x.CompareTo(b.b.min.x));
            touchingNext.Clear();
            var events = new List<(Collider, Collider, bool)>();
            for (int i = 0; i < live.Count; i++) {
                Collider a = live[i].c;
                Bounds ab = live[i].b;
                for (int j = i + 1; j < live.Count && live[j].b.min.x <= ab.max.x; j++) {
                    Collider b = live[j].c;
                    // Any overlapping pair that includes a trigger gets messages even when neither
                    // side has a Rigidbody, which Unity requires. Pairs of solid colliders are
                    // skipped, so no collision messages are produced. Overlap is judged by
                    // world-aligned bounds rather than by shape.
                    if (!a.isTrigger && !b.isTrigger || a.go == b.go || ignored[a.go.layer, b.go.layer] || !ab.Intersects(live[j].b)) continue;
                    var key = a.id < b.id ? (a, b) : (b, a);
                    touchingNext.Add(key);
                    events.Add((key.Item1, key.Item2, touching.Contains(key)));
                }
            }
            var exits = new List<(Collider, Collider)>();
            foreach (var key in touching) if (!touchingNext.Contains(key) && key.Item1.Live && key.Item2.Live) exits.Add(key);
            HashSet<(Collider, Collider)> t = touching;
            touching = touchingNext;
            touchingNext = t;
            foreach (var e in events) Send(e.Item1, e.Item2, e.Item3 ? "stay" : "enter");
            foreach (var e in exits) Send(e.Item1, e.Item2, "exit");
        }

        static void Send(Collider a, Collider b, string kind)
        {
            Deliver(a, b, kind);
            Deliver(b, a, kind);
        }

        static void Deliver(Collider self, Collider other, string kind)
        {
            if (!self.Live || !other.Live) return;
            Rigidbody body = self.attachedRigidbody;
            Notify(self.go, other, kind);
            if (body != null && body.go != self.go) Notify(body.go, other, kind);
        }

        // Trigger messages reach disabled scripts too.
        static void Notify(GameObject g, Collider other, string kind)
        {
            foreach (Component c in g.comps.ToArray()) {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                Engine.Messages m = Engine.Of(mb.GetType());
                Engine.Call(mb, kind == "enter" ? m.TriggerEnter : kind == "stay" ? m.TriggerStay : m.TriggerExit, other);
            }
        }
    }
}
