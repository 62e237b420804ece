// Stand-in for the Unity engine (UnityEngine): 2D physics with simple shapes (circles and oriented boxes;
// polygon and capsule colliders by their bounds). Queries filter by layer mask and depth (z), nearest first;
// each fixed step moves rigidbodies and sends OnTrigger*2D / OnCollision*2D between overlapping colliders
// where one has a Rigidbody2D. Nothing is pushed apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        /// <summary>The project's layer names (the editor's tag manager); the first ones are the engine's.</summary>
        public static readonly string[] Names = new string[32];
        static LayerMask() { Names[0] = "Default"; Names[1] = "TransparentFX"; Names[2] = "Ignore Raycast"; Names[4] = "Water"; Names[5] = "UI"; }
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] ?? "" : "";
        public static int NameToLayer(string name) => Array.IndexOf(Names, name);
        public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public class Rigidbody2D : Component
    {
        Vector2? moveTarget;
        float? rotationTarget;
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        [field: SerializeField] public float gravityScale { get; set; } = 1f;
        [field: SerializeField] public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        [field: SerializeField] public bool simulated { get; set; } = true;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0f, 0f, value); }
        public void MovePosition(Vector2 p) => moveTarget = p;
        public void MoveRotation(float angle) => rotationTarget = angle;
        public void Sleep() => velocity = Vector2.zero;
        public void WakeUp() { }

        /// <summary>
        /// Only velocity, angularVelocity, MovePosition and MoveRotation move the body.
        /// gravityScale is stored but never applied, so dynamic bodies do not fall as they do in
        /// Unity. Contacts never change velocity.
        /// </summary>
        internal void Step(float dt)
        {
            if (!simulated) return;
            if (moveTarget.HasValue) { position = moveTarget.Value; moveTarget = null; }
            else if (bodyType != RigidbodyType2D.Static && velocity != Vector2.zero) position += velocity * dt;
            if (rotationTarget.HasValue) { rotation = rotationTarget.Value; rotationTarget = null; }
            else if (bodyType != RigidbodyType2D.Static && angularVelocity != 0f) rotation += angularVelocity * dt;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();
        internal bool Live => !destroyed && enabledValue && gameObject.activeInHierarchy;
        internal Vector2 Center => transform.TransformPoint(offset);
        internal float Angle => transform.eulerAngles.z * Mathf.Deg2Rad;
        internal Vector2 Scale { get { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        // A circle (radius > 0) or an oriented box (half extents).
        internal abstract float WorldRadius { get; }
        internal abstract Vector2 HalfExtents { get; }
        public Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                if (r > 0f) return new Bounds(new Vector3(Center.x, Center.y, transform.position.z), new Vector3(2f * r, 2f * r, 0f));
                Vector2 h = HalfExtents; float c = Mathf.Abs(Mathf.Cos(Angle)), s = Mathf.Abs(Mathf.Sin(Angle));
                return new Bounds(new Vector3(Center.x, Center.y, transform.position.z), new Vector3(2f * (h.x * c + h.y * s), 2f * (h.x * s + h.y * c), 0f));
            }
        }
        public bool OverlapPoint(Vector2 p) => Physics2D.PointInside(this, p);
        public int OverlapCollider(ContactFilter2D filter, Collider2D[] results) => Physics2D.OverlapCollider(this, filter, results);
        public bool IsTouching(Collider2D other) => Physics2D.Overlaps(this, other);
        public int Cast(Vector2 direction, ContactFilter2D filter, RaycastHit2D[] results, float distance, bool ignoreSiblingColliders) => Physics2D.Cast(this, direction, filter, results, distance, ignoreSiblingColliders);
    }

    public class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        internal override float WorldRadius => radius * Mathf.Max(Scale.x, Scale.y);
        internal override Vector2 HalfExtents => Vector2.zero;
    }

    public class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
        internal override float WorldRadius => 0f;
        internal override Vector2 HalfExtents => Vector2.Scale(size, Scale) * 0.5f;
    }

    public class CapsuleCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
        /// <summary>
        /// The capsule is treated as a plain box of its size, without the rounded ends Unity gives
        /// it. A point near a corner of that box therefore counts as inside here but not in Unity.
        /// </summary>
        internal override float WorldRadius => 0f;
        internal override Vector2 HalfExtents => Vector2.Scale(size, Scale) * 0.5f;
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
        public Vector2[] points { get => paths[0]; set => paths[0] = value; }
        public int pathCount { get => paths.Count; set { while (paths.Count < value) paths.Add(new Vector2[0]); while (paths.Count > value) paths.RemoveAt(paths.Count - 1); } }
        public Vector2[] GetPath(int index) => paths[index];
        public void SetPath(int index, Vector2[] path) => paths[index] = path;
        Rect LocalRect { get { var all = paths.SelectMany(p => p).ToList(); if (all.Count == 0) return new Rect(); float x0 = all.Min(p => p.x), x1 = all.Max(p => p.x), y0 = all.Min(p => p.y), y1 = all.Max(p => p.y); return new Rect(x0, y0, x1 - x0, y1 - y0); } }
        /// <summary>
        /// The polygon is treated as the bounding rectangle of all its paths, so concave or slanted
        /// outlines collide as that rectangle rather than by their exact shape as in Unity.
        /// </summary>
        internal override float WorldRadius => 0f;
        internal override Vector2 HalfExtents => Vector2.Scale(LocalRect.size, Scale) * 0.5f;
        internal Vector2 BoundsOffset => LocalRect.center;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        internal ContactPoint2D[] contactList;
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector2 relativeVelocity { get; internal set; }
        public int contactCount => contactList.Length;
        public ContactPoint2D[] contacts => contactList.ToArray();
        public ContactPoint2D GetContact(int index) => contactList[index];
        public int GetContacts(ContactPoint2D[] results) { int n = Math.Min(results.Length, contactList.Length); Array.Copy(contactList, results, n); return n; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    [Serializable]
    public struct ContactFilter2D
    {
        public bool useTriggers, useLayerMask, useDepth;
        public LayerMask layerMask;
        public float minDepth, maxDepth;
        public void SetLayerMask(LayerMask mask) { layerMask = mask; useLayerMask = true; }
        public void SetDepth(float min, float max) { minDepth = min; maxDepth = max; useDepth = true; }
        public ContactFilter2D NoFilter() { useLayerMask = useDepth = false; useTriggers = true; return this; }
        internal bool Accepts(Collider2D c) => (!useLayerMask || (layerMask.value & (1 << c.gameObject.layer)) != 0) && (!useDepth || Physics2D.InDepth(c, minDepth, maxDepth)) && (useTriggers || !c.isTrigger);
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;
        static readonly bool[,] ignored = new bool[32, 32];
        static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static bool hooked;

        internal static void ResetWorld()
        {
            contacts.Clear();
            if (!hooked) { Engine.PhysicsStep += Simulate; hooked = true; }
        }

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { ignored[a, b] = ignore; ignored[b, a] = ignore; }
        public static bool GetIgnoreLayerCollision(int a, int b) => ignored[a, b];

        static IEnumerable<Collider2D> All() => Engine.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.Live);

        internal static bool InDepth(Collider2D c, float min, float max) { float z = c.transform.position.z; return z >= min && z <= max; }

        static IEnumerable<Collider2D> Query(int mask, float minDepth, float maxDepth) =>
            All().Where(c => (mask & (1 << c.gameObject.layer)) != 0 && InDepth(c, minDepth, maxDepth) && (queriesHitTriggers || !c.isTrigger));

        // ---- shapes ----

        static Vector2 Rot(Vector2 v, float a) { float c = Mathf.Cos(a), s = Mathf.Sin(a); return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c); }
        static Vector2 BoxCenter(Collider2D c) => c is PolygonCollider2D p ? (Vector2)c.transform.TransformPoint(c.offset + p.BoundsOffset) : c.Center;

        internal static bool PointInside(Collider2D c, Vector2 p)
        {
            float r = c.WorldRadius;
            if (r > 0f) return (p - c.Center).sqrMagnitude <= r * r;
            Vector2 local = Rot(p - BoxCenter(c), -c.Angle), h = c.HalfExtents;
            return Mathf.Abs(local.x) <= h.x && Mathf.Abs(local.y) <= h.y;
        }

        static Vector2 ClosestOnBox(Collider2D box, Vector2 p)
        {
            Vector2 center = BoxCenter(box), h = box.HalfExtents, local = Rot(p - center, -box.Angle);
            return center + Rot(new Vector2(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y)), box.Angle);
        }

        static bool CircleOverlaps(Vector2 center, float r, Collider2D c)
        {
            float cr = c.WorldRadius;
            if (cr > 0f) return (center - c.Center).sqrMagnitude <= (r + cr) * (r + cr);
            return (ClosestOnBox(c, center) - center).sqrMagnitude <= r * r;
        }

        static Vector2[] Corners(Vector2 center, Vector2 h, float angle) =>
            new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }.Select(v => center + Rot(v, angle)).ToArray();

        static bool BoxesOverlap(Vector2[] a, Vector2[] b)
        {
            foreach (Vector2[] poly in new[] { a, b })
                for (int i = 0; i < 2; i++)
                {
                    Vector2 edge = poly[i + 1] - poly[i], axis = new Vector2(-edge.y, edge.x);
                    float minA = a.Min(p => Vector2.Dot(p, axis)), maxA = a.Max(p => Vector2.Dot(p, axis));
                    float minB = b.Min(p => Vector2.Dot(p, axis)), maxB = b.Max(p => Vector2.Dot(p, axis));
                    if (maxA < minB || maxB < minA) return false;
                }
            return true;
        }

        static bool BoxOverlaps(Vector2 center, Vector2 h, float angle, Collider2D c)
        {
            float cr = c.WorldRadius;
            if (cr > 0f)
            {
                Vector2 local = Rot(c.Center - center, -angle);
                Vector2 closest = new Vector2(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y));
                return (local - closest).sqrMagnitude <= cr * cr;
            }
            return BoxesOverlap(Corners(center, h, angle), Corners(BoxCenter(c), c.HalfExtents, c.Angle));
        }

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a == b) return false;
            float r = a.WorldRadius;
            return r > 0f ? CircleOverlaps(a.Center, r, b) : BoxOverlaps(BoxCenter(a), a.HalfExtents, a.Angle, b);
        }

        // Distance along the ray to the shape, or -1; the normal at the entry point.
        internal static float RayDistance(Vector2 origin, Vector2 dir, Collider2D c, out Vector2 normal)
        {
            normal = -dir;
            float r = c.WorldRadius;
            if (r > 0f)
            {
                Vector2 m = origin - c.Center;
                float b = Vector2.Dot(m, dir), cc = m.sqrMagnitude - r * r;
                if (cc <= 0f) return 0f;
                float disc = b * b - cc;
                if (b > 0f || disc < 0f) return -1f;
                float t = -b - Mathf.Sqrt(disc);
                normal = (origin + dir * t - c.Center).normalized;
                return t;
            }
            Vector2 center = BoxCenter(c), h = c.HalfExtents;
            Vector2 o = Rot(origin - center, -c.Angle), d = Rot(dir, -c.Angle);
            float tMin = 0f, tMax = float.MaxValue;
            Vector2 n = Vector2.zero;
            for (int i = 0; i < 2; i++)
            {
                float oi = o[i], di = d[i], hi = h[i];
                if (Mathf.Abs(di) < 1E-8f) { if (oi < -hi || oi > hi) return -1f; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tMin) { tMin = t1; n = Vector2.zero; n[i] = sign; }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return -1f;
            }
            if (n != Vector2.zero) normal = Rot(n, c.Angle);
            return tMin;
        }

        // ---- queries ----

        static List<RaycastHit2D> RayAll(Vector2 origin, Vector2 direction, float distance, int mask, float minDepth, float maxDepth)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Query(mask, minDepth, maxDepth))
            {
                float t = RayDistance(origin, dir, c, out Vector2 normal);
                if (t < 0f || t > distance) continue;
                hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, normal = normal, distance = t, fraction = distance > 0f && distance < float.MaxValue ? t / distance : 0f });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        static int Fill<T>(IEnumerable<T> found, T[] results) { int n = 0; foreach (T f in found) { if (n >= results.Length) break; results[n++] = f; } return n; }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            RayAll(origin, direction, distance, layerMask, minDepth, maxDepth).FirstOrDefault();

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = AllLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            Fill(RayAll(origin, direction, distance, layerMask, minDepth, maxDepth), results);

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = AllLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            Fill(RayAll(start, end - start, (end - start).magnitude, layerMask, minDepth, maxDepth), results);

        static IEnumerable<Collider2D> Nearest(IEnumerable<Collider2D> found, Vector2 p) => found.OrderBy(c => (c.Center - p).sqrMagnitude);

        /// <summary>
        /// This returns the first matching collider in scene order. If several colliders hold the
        /// point, Unity returns the one with the lowest z.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = AllLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            Query(layerMask, minDepth, maxDepth).FirstOrDefault(c => PointInside(c, point));

        /// <summary>
        /// Of several overlapping colliders, this returns the one whose centre is nearest the
        /// point, while Unity returns the one with the lowest z.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = AllLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            Nearest(Query(layerMask, minDepth, maxDepth).Where(c => CircleOverlaps(point, radius, c)), point).FirstOrDefault();

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = AllLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            Fill(Nearest(Query(layerMask, minDepth, maxDepth).Where(c => CircleOverlaps(point, radius, c)), point), results);

        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = AllLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            Fill(Nearest(Query(layerMask, minDepth, maxDepth).Where(c => BoxOverlaps(point, size * 0.5f, angle * Mathf.Deg2Rad, c)), point), results);

        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = AllLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Vector2 min = Vector2.Min(pointA, pointB), max = Vector2.Max(pointA, pointB);
            return OverlapBoxNonAlloc((min + max) * 0.5f, max - min, 0f, results, layerMask, minDepth, maxDepth);
        }

        public static int OverlapCollider(Collider2D collider, ContactFilter2D filter, Collider2D[] results) =>
            Fill(Nearest(All().Where(c => c != collider && filter.Accepts(c) && Overlaps(collider, c)), collider.Center), results);

        public static int OverlapCollider(Collider2D collider, ContactFilter2D filter, List<Collider2D> results)
        {
            results.Clear();
            results.AddRange(Nearest(All().Where(c => c != collider && filter.Accepts(c) && Overlaps(collider, c)), collider.Center));
            return results.Count;
        }

        // What the collider overlaps where it stands, then what its centre's ray meets within distance.
        internal static int Cast(Collider2D self, Vector2 direction, ContactFilter2D filter, RaycastHit2D[] results, float distance, bool ignoreSiblings)
        {
            // Colliders that do not overlap the cast shape are found only by a ray from its
            // centre. An obstacle that only the shape's edge would sweep through is missed,
            // whereas Unity sweeps the whole shape. Overlapping hits report the other collider's
            // centre as the point.
            Transform root = self.transform.parent;
            var found = All().Where(c => c != self && filter.Accepts(c) && !(ignoreSiblings && root != null && c.transform.parent == root))
                .Select(c => Overlaps(self, c) ? new RaycastHit2D { collider = c, point = c.Center, normal = -direction.normalized, distance = 0f }
                    : new RaycastHit2D { collider = RayDistance(self.Center, direction.normalized, c, out Vector2 n) is float t && t >= 0f && t <= distance ? c : null, point = self.Center, normal = n, distance = t })
                .Where(h => h.collider != null).OrderBy(h => h.distance);
            return Fill(found, results);
        }

        // ---- the fixed step ----

        static void Simulate()
        {
            foreach (Rigidbody2D rb in Engine.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
                if (!rb.destroyed) rb.Step(Time.fixedDeltaTime);

            var live = All().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // Any body type counts here. Kinematic and static bodies therefore get
                    // OnCollision messages that Unity does not send by default, since Unity needs
                    // a dynamic body for a non-trigger contact unless full kinematic contacts are
                    // on.
                    if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
                    if (ignored[a.gameObject.layer, b.gameObject.layer] || !Overlaps(a, b)) continue;
                    now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var pair in now) Notify(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList()) Notify(pair, "Exit");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Notify((Collider2D a, Collider2D b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            Deliver(pair.a, pair.b, phase, trigger);
            Deliver(pair.b, pair.a, phase, trigger);
        }

        static void Deliver(Collider2D self, Collider2D other, string phase, bool trigger)
        {
            if (self.destroyed || other.destroyed) return;
            object arg = other;
            if (!trigger)
            {
                // Each collision carries a single contact point, which is the other shape's
                // nearest point to this collider's centre. Unity can report several contact
                // points.
                Vector2 point = other.WorldRadius > 0f ? other.Center + (self.Center - other.Center).normalized * other.WorldRadius : ClosestOnBox(other, self.Center);
                Vector2 normal = (self.Center - point).normalized;
                Vector2 velocity = (other.attachedRigidbody?.velocity ?? Vector2.zero) - (self.attachedRigidbody?.velocity ?? Vector2.zero);
                arg = new Collision2D { collider = other, otherCollider = self, relativeVelocity = velocity, contactList = new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } } };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Engine.SendToObject(self.gameObject, message, arg);
            GameObject body = self.attachedRigidbody?.gameObject;
            if (body != null && body != self.gameObject) Engine.SendToObject(body, message, arg);
        }
    }
}
