// Stand-in for the Unity engine's physics: colliders, rigidbodies, ray/sphere casts, overlap queries and OnCollisionEnter. Moves nothing by itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public abstract class Collider : Component
    {
        [SerializeField] internal bool enabledField = true;
        public bool isTrigger;
        public bool enabled { get => enabledField; set => enabledField = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal bool Live => !destroyed && enabledField && gameObject.activeInHierarchy;
        // Ray against the shape grown by r; returns the distance or -1. A ray that starts inside does not hit.
        internal abstract float Cast(Vector3 o, Vector3 d, float r, out Vector3 normal);
        internal abstract Vector3 Closest(Vector3 p);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal Vector3 C => transform.TransformPoint(center);
        internal float R { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        internal override float Cast(Vector3 o, Vector3 d, float r, out Vector3 normal)
        {
            normal = Vector3.zero;
            var c = C; float rr = R + r;
            var m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - rr * rr;
            if (cc <= 0f) return -1f;
            float disc = b * b - cc;
            if (disc < 0f || b > 0f) return -1f;
            float t = -b - Mathf.Sqrt(disc);
            normal = (o + d * t - c).normalized;
            return t;
        }
        internal override Vector3 Closest(Vector3 p)
        {
            var c = C; var v = p - c;
            return v.magnitude <= R ? p : c + v.normalized * R;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal Vector3 Half => Vector3.Scale(size, transform.lossyScale) * 0.5f;
        internal override float Cast(Vector3 o, Vector3 d, float r, out Vector3 normal)
        {
            normal = Vector3.zero;
            var rot = transform.rotation; var inv = Quaternion.Inverse(rot);
            var c = transform.TransformPoint(center);
            var lo = inv * (o - c); var ld = inv * d; var h = Half + Vector3.one * r;
            float[] po = { lo.x, lo.y, lo.z }, pd = { ld.x, ld.y, ld.z }, ph = { h.x, h.y, h.z };
            if (Mathf.Abs(po[0]) <= ph[0] && Mathf.Abs(po[1]) <= ph[1] && Mathf.Abs(po[2]) <= ph[2]) return -1f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = 0; float sign = 1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(pd[i]) < 1e-8f) { if (Mathf.Abs(po[i]) > ph[i]) return -1f; continue; }
                float t1 = (-ph[i] - po[i]) / pd[i], t2 = (ph[i] - po[i]) / pd[i];
                float s = -1;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; s = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return -1f;
            }
            if (tmin < 0f) return -1f;
            var n = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
            normal = rot * (n * sign);
            return tmin;
        }
        internal override Vector3 Closest(Vector3 p)
        {
            var rot = transform.rotation; var c = transform.TransformPoint(center);
            var l = Quaternion.Inverse(rot) * (p - c); var h = Half;
            l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return c + rot * l;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;
        public Vector3 lastForce, lastTorque;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// The position is set at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        /// <summary>
        /// Only the last force is stored and the mode is ignored; velocity is left unchanged,
        /// unlike Unity, which applies the force in its simulation.
        /// </summary>
        public void AddForce(Vector3 f, ForceMode m) { lastForce = f; }
        /// <summary>
        /// Torque is only stored, as with forces, and angular velocity is left as it is.
        /// </summary>
        public void AddTorque(Vector3 t, ForceMode m = ForceMode.Force) { lastTorque = t; }
        public void AddRelativeTorque(Vector3 t, ForceMode m = ForceMode.Force) { lastTorque = t; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static List<Collider> colliders = new List<Collider>();
        /// <summary>
        /// The queries and Step skip trigger colliders, unlike Unity, whose queries hit triggers by
        /// default.
        /// </summary>
        static IEnumerable<Collider> All(int mask) =>
            colliders.Where(c => c.Live && !c.isTrigger && (mask & (1 << c.gameObject.layer)) != 0).ToList();

        /// <summary>
        /// A layer mask of -1 takes in every layer, while Unity's default mask leaves out the
        /// Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Cast(ray.origin, ray.direction, 0f, out hit, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Cast(origin, dir.normalized, 0f, out hit, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 dir, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Cast(origin, dir.normalized, 0f, out _, maxDistance, layerMask);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 dir, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Cast(origin, dir.normalized, radius, out hit, maxDistance, layerMask);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Cast(ray.origin, ray.direction, radius, out hit, maxDistance, layerMask);

        static bool Cast(Vector3 o, Vector3 d, float r, out RaycastHit hit, float max, int mask)
        {
            hit = default;
            float best = max; bool found = false;
            foreach (var c in All(mask))
            {
                float t = c.Cast(o, d, r, out var n);
                if (t < 0f || t > best) continue;
                best = t; found = true;
                var p = o + d * t;
                hit = new RaycastHit { collider = c, distance = t, normal = n, point = r > 0 ? p - n * r : p };
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 p, float radius, int layerMask = -1) =>
            All(layerMask).Where(c => (c.Closest(p) - p).magnitude <= radius).ToArray();

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa) return (b.Closest(sa.C) - sa.C).magnitude <= sa.R;
            if (b is SphereCollider sb) return (a.Closest(sb.C) - sb.C).magnitude <= sb.R;
            var ca = a.Closest(b.transform.position);
            return (b.Closest(ca) - ca).magnitude < 1e-4f;
        }

        internal static void Remove(Component c)
        {
            if (c is Collider col) { touching.RemoveWhere(p => ReferenceEquals(p.Item1, col) || ReferenceEquals(p.Item2, col)); colliders.Remove(col); }
        }

        // Sends OnCollisionEnter when a non-kinematic rigidbody's collider starts to overlap another collider.
        internal static void Step()
        {
            var cols = All(-1).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in cols)
            {
                var rb = a.attachedRigidbody;
                if (rb == null || rb.isKinematic) continue;
                foreach (var b in cols)
                {
                    if (ReferenceEquals(a, b) || b.attachedRigidbody == rb || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    // Only OnCollisionEnter is sent; Unity also sends OnCollisionStay and
                    // OnCollisionExit, and its Collision carries contacts and relative velocity,
                    // which this one lacks.
                    a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b }, SendMessageOptions.DontRequireReceiver);
                    var rb2 = b.attachedRigidbody;
                    if (rb2 == null || rb2.isKinematic)
                        b.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = a }, SendMessageOptions.DontRequireReceiver);
                }
            }
            touching = now;
        }

        internal static void Reset() { touching.Clear(); colliders.RemoveAll(c => c.destroyed); }
    }
}
