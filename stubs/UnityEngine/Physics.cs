// Stand-in for UnityEngine physics: box/sphere/capsule/wheel colliders from their transform, raycasts, overlaps and trigger/collision messages each fixed step; a Rigidbody only moves by its velocity and joints only keep their settings (no gravity, no solver).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Collider collider => m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int colliderInstanceID => m_Collider != null ? m_Collider.GetInstanceID() : 0;
    }

    public class Collision
    {
        internal Collider m_Collider;
        public Collider collider => m_Collider;
        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
    }

    /// <summary>World-space shape: an oriented box, or a capsule (segment p0-p1 with radius; a sphere when p0 == p1).</summary>
    internal struct PhysicsShape
    {
        public bool box;
        public Vector3 c, ax, ay, az, h, p0, p1;
        public float r;

        public static PhysicsShape Box(Vector3 center, Quaternion rot, Vector3 half) => new PhysicsShape
        { box = true, c = center, ax = rot * Vector3.right, ay = rot * Vector3.up, az = rot * Vector3.forward, h = half };
        public static PhysicsShape Capsule(Vector3 a, Vector3 b, float radius) => new PhysicsShape { p0 = a, p1 = b, r = radius, c = (a + b) * 0.5f };

        Vector3 Local(Vector3 p) { var d = p - c; return new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az)); }

        static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            float len2 = ab.sqrMagnitude;
            return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        /// <summary>Closest point of the solid shape to p (p itself when inside).</summary>
        public Vector3 Closest(Vector3 p)
        {
            if (box)
            {
                var l = Local(p);
                return c + ax * Mathf.Clamp(l.x, -h.x, h.x) + ay * Mathf.Clamp(l.y, -h.y, h.y) + az * Mathf.Clamp(l.z, -h.z, h.z);
            }
            var s = OnSegment(p0, p1, p);
            var d = p - s;
            return d.magnitude <= r ? p : s + d.normalized * r;
        }

        public float Distance(Vector3 p) => (p - Closest(p)).magnitude;

        public Bounds Bounds()
        {
            if (!box)
            {
                var b = new Bounds(p0, Vector3.one * (2f * r));
                b.Encapsulate(new Bounds(p1, Vector3.one * (2f * r)));
                return b;
            }
            var e = new Vector3(
                Mathf.Abs(ax.x) * h.x + Mathf.Abs(ay.x) * h.y + Mathf.Abs(az.x) * h.z,
                Mathf.Abs(ax.y) * h.x + Mathf.Abs(ay.y) * h.y + Mathf.Abs(az.y) * h.z,
                Mathf.Abs(ax.z) * h.x + Mathf.Abs(ay.z) * h.y + Mathf.Abs(az.z) * h.z);
            return new Bounds(c, e * 2f);
        }

        public static bool Overlap(PhysicsShape s, PhysicsShape o)
        {
            if (s.box && o.box) return BoxBox(s, o);
            if (s.box) { var t = s; s = o; o = t; }
            // Distance to a convex shape along a segment is convex: ternary search for its minimum.
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40 && (s.p1 - s.p0).sqrMagnitude > 1e-12f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (o.Distance(Vector3.Lerp(s.p0, s.p1, m1)) <= o.Distance(Vector3.Lerp(s.p0, s.p1, m2))) hi = m2; else lo = m1;
            }
            return o.Distance(Vector3.Lerp(s.p0, s.p1, (lo + hi) * 0.5f)) <= s.r + 1e-5f;
        }

        static bool BoxBox(PhysicsShape a, PhysicsShape b)
        {
            var aa = new[] { a.ax, a.ay, a.az };
            var bb = new[] { b.ax, b.ay, b.az };
            var axes = new List<Vector3>(aa.Concat(bb));
            foreach (var u in aa) foreach (var v in bb) { var x = Vector3.Cross(u, v); if (x.sqrMagnitude > 1e-8f) axes.Add(x.normalized); }
            var t = b.c - a.c;
            foreach (var l in axes)
            {
                float ra = 0f, rb = 0f;
                for (int i = 0; i < 3; i++) { ra += a.h[i] * Mathf.Abs(Vector3.Dot(aa[i], l)); rb += b.h[i] * Mathf.Abs(Vector3.Dot(bb[i], l)); }
                if (Mathf.Abs(Vector3.Dot(t, l)) > ra + rb + 1e-5f) return false;
            }
            return true;
        }

        /// <summary>Ray (unit dir) against the surface; origins inside the shape do not hit, as in the engine.</summary>
        public bool Ray(Vector3 o, Vector3 d, out float dist, out Vector3 normal)
        {
            dist = float.PositiveInfinity; normal = Vector3.zero;
            if (Distance(o) <= 0f) return false;
            if (box)
            {
                var lo = Local(o);
                var ld = new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az));
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    if (Mathf.Abs(ld[i]) < 1e-9f) { if (Mathf.Abs(lo[i]) > h[i]) return false; continue; }
                    float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
                    if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                    if (t1 > tmin) { tmin = t1; axis = i; }
                    tmax = Mathf.Min(tmax, t2);
                }
                if (axis < 0 || tmin > tmax || tmin < 0f) return false;
                dist = tmin;
                normal = (axis == 0 ? ax : axis == 1 ? ay : az) * -Mathf.Sign(ld[axis]);
                return true;
            }
            Sphere(o, d, p0, ref dist, ref normal);
            Sphere(o, d, p1, ref dist, ref normal);
            var seg = p1 - p0;
            float len = seg.magnitude;
            if (len > 1e-6f)
            {
                var u = seg / len;
                var m = o - p0;
                var mp = m - u * Vector3.Dot(m, u);
                var dp = d - u * Vector3.Dot(d, u);
                float A = Vector3.Dot(dp, dp), B = Vector3.Dot(mp, dp), C = Vector3.Dot(mp, mp) - r * r, disc = B * B - A * C;
                if (A > 1e-12f && disc >= 0f)
                {
                    float t = (-B - Mathf.Sqrt(disc)) / A, s = Vector3.Dot(m + d * t, u);
                    if (t >= 0f && t < dist && s >= 0f && s <= len) { dist = t; normal = (mp + dp * t).normalized; }
                }
            }
            return !float.IsPositiveInfinity(dist);
        }

        void Sphere(Vector3 o, Vector3 d, Vector3 center, ref float dist, ref Vector3 normal)
        {
            var m = o - center;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r, disc = b * b - cc;
            if (disc < 0f) return;
            float t = -b - Mathf.Sqrt(disc);
            if (t >= 0f && t < dist) { dist = t; normal = (o + d * t - center).normalized; }
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        static Collider() { Physics.Init(); }

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Bounds bounds => Shape().Bounds();

        public Vector3 ClosestPoint(Vector3 position) => Shape().Closest(position);
        internal abstract PhysicsShape Shape();
        internal bool Live => !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;

        internal static float MaxAbs(float a, float b) => Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));

        /// <summary>A capsule along local axis `direction` (0 X, 1 Y, 2 Z), scaled as the engine scales capsules.</summary>
        internal PhysicsShape CapsuleShape(Vector3 center, float radius, float height, int direction)
        {
            var t = transform;
            var s = t.lossyScale;
            float axisScale = Mathf.Abs(s[direction]);
            float r = radius * MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Mathf.Max(0f, height * axisScale * 0.5f - r);
            var axis = Vector3.zero;
            axis[direction] = 1f;
            var dir = t.rotation * axis;
            var c = t.TransformPoint(center);
            return PhysicsShape.Capsule(c - dir * half, c + dir * half, r);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override PhysicsShape Shape()
        {
            var s = Vector3.Scale(m_Size, transform.lossyScale) * 0.5f;
            return PhysicsShape.Box(transform.TransformPoint(m_Center), transform.rotation, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override PhysicsShape Shape()
        {
            var s = transform.lossyScale;
            var c = transform.TransformPoint(m_Center);
            return PhysicsShape.Capsule(c, c, m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;
        public float radius => m_Radius;
        internal override PhysicsShape Shape() => CapsuleShape(m_Center, m_Radius, m_Height, m_Direction);
    }

    /// <summary>An upright capsule; Move shifts the transform by the motion (no sliding or stepping).</summary>
    public class CharacterController : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        public float radius => m_Radius;
        /// <summary>
        /// This returns nothing here and only adds the motion to the position. Unity's Move returns
        /// CollisionFlags, and it stops or slides the controller against colliders.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
        internal override PhysicsShape Shape() => CapsuleShape(m_Center, m_Radius, m_Height, 1);
    }

    public struct WheelFrictionCurve { public float extremumValue, asymptoteValue, stiffness; }
    public struct WheelHit { public Vector3 point; }

    /// <summary>A wheel: a ray down from its centre finds ground within radius plus suspension travel; torques and steering are kept, no tyre forces.</summary>
    public class WheelCollider : Collider
    {
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_SuspensionDistance = 0.3f;
        [SerializeField] WheelFrictionCurve m_SidewaysFriction;
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float suspensionDistance => m_SuspensionDistance;
        public WheelFrictionCurve sidewaysFriction { get => m_SidewaysFriction; set => m_SidewaysFriction = value; }
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }

        public bool GetGroundHit(out WheelHit hit)
        {
            bool grounded = Physics.Raycast(transform.position, -transform.up, out var h, m_Radius + m_SuspensionDistance);
            hit = new WheelHit { point = h.point };
            return grounded;
        }

        /// <summary>The wheel rests on the ground it finds, or hangs at full suspension travel, turned by its steer angle.</summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            float drop = GetGroundHit(out var hit) ? Mathf.Max(0f, Vector3.Distance(transform.position, hit.point) - m_Radius) : m_SuspensionDistance;
            pos = transform.position - transform.up * drop;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }

        internal override PhysicsShape Shape() => PhysicsShape.Capsule(transform.position, transform.position, m_Radius);
    }

    /// <summary>2D collider: type only, no 2D physics here.</summary>
    public class Collider2D : Behaviour { }

    /// <summary>
    /// Only None and FreezePositionY exist here, the latter with Unity's value 4. Unity also has X
    /// and Z position freezes, rotation freezes and the combined flags.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionY = 4 }

    /// <summary>Holds a velocity and moves its transform by it each fixed step unless kinematic; AddForce changes the velocity by force/mass*dt (no torque).</summary>
    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f, m_Drag, m_AngularDrag = 0.05f;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyConstraints m_Constraints;
        Vector3 m_Force;

        static Rigidbody() { Physics.Init(); }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
        public void AddForce(Vector3 force) => m_Force += force;
        /// <summary>
        /// The position is ignored here, so an off-centre force adds no torque. In Unity, a force
        /// applied away from the centre of mass also changes the angular velocity.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) => m_Force += force;

        /// <summary>
        /// Gravity, drag, angular velocity, angular drag and centerOfMass are not applied here,
        /// whatever useGravity and the other settings hold, and the rotation never changes. In
        /// Unity, a non-kinematic body with useGravity also gains Physics.gravity times dt each
        /// step, and drag slows it. Example: mass 2, AddForce (0, 10, 0) and dt 0.02 give a
        /// velocity change of 10 / 2 * 0.02 = (0, 0.1, 0), and the body then moves by that velocity
        /// times dt.
        /// </summary>
        internal void Step(float dt)
        {
            if (!m_IsKinematic && m_Mass > 0f) velocity += m_Force / m_Mass * dt;
            m_Force = Vector3.zero;
            if (m_IsKinematic) return;
            var v = velocity;
            if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            transform.position += v * dt;
        }
    }

    /// <summary>Joints keep their settings and connected body; no solver moves the bodies.</summary>
    public class Joint : Component
    {
        [SerializeField] Rigidbody m_ConnectedBody;
        [SerializeField] Vector3 m_Axis = Vector3.right, m_Anchor, m_ConnectedAnchor;
        [SerializeField] float m_ConnectedMassScale = 1f;
        public Rigidbody connectedBody { get => m_ConnectedBody; set => m_ConnectedBody = value; }
        public Vector3 axis { get => m_Axis; set => m_Axis = value; }
        public Vector3 anchor { get => m_Anchor; set => m_Anchor = value; }
        public Vector3 connectedAnchor { get => m_ConnectedAnchor; set => m_ConnectedAnchor = value; }
        public float connectedMassScale { get => m_ConnectedMassScale; set => m_ConnectedMassScale = value; }
    }

    public class HingeJoint : Joint
    {
        [SerializeField] bool m_UseLimits;
        public bool useLimits { get => m_UseLimits; set => m_UseLimits = value; }
    }

    public class FixedJoint : Joint { }

    public static class Physics
    {
        // Pairs touching since the last fixed step, by instance ids (lower first), and pairs told to ignore each other.
        static readonly Dictionary<(int, int), (Collider a, Collider b, bool trigger)> s_Touching = new Dictionary<(int, int), (Collider, Collider, bool)>();
        static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();

        static Physics()
        {
            EngineLoop.FixedStepHook += FixedStep;
            EngineLoop.ResetHook += () => { s_Touching.Clear(); s_Ignored.Clear(); };
        }

        internal static void Init() { }

        static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        static IEnumerable<T> All<T>() where T : Component
        {
            foreach (var go in GameObject.s_All.ToArray())
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (var c in go.m_Components.ToArray())
                        if (c is T t && !c.m_Destroyed) yield return t;
        }

        static List<Collider> Colliders(int layerMask) =>
            All<Collider>().Where(c => c.Live && ((layerMask >> c.gameObject.layer) & 1) != 0).ToList();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore) s_Ignored.Add(Key(collider1, collider2)); else s_Ignored.Remove(Key(collider1, collider2));
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            hitInfo = default;
            var d = direction.normalized;
            if (d.sqrMagnitude < 0.5f) return false;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Colliders(layerMask))
                if (c.Shape().Ray(origin, d, out var t, out var n) && t <= best)
                {
                    best = t; found = true;
                    hitInfo = new RaycastHit { m_Collider = c, point = origin + d * t, normal = n, distance = t };
                }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = -1) =>
            Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

        /// <summary>Sweeps the sphere by conservative advancement; colliders it overlaps at the start are not hit, as in the engine.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            hitInfo = default;
            var d = direction.normalized;
            if (d.sqrMagnitude < 0.5f) return false;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Colliders(layerMask))
            {
                var s = c.Shape();
                if (s.Distance(origin) <= radius) continue;
                float t = 0f;
                for (int i = 0; i < 100 && t <= best; i++)
                {
                    float gap = s.Distance(origin + d * t) - radius;
                    if (gap < 1e-4f)
                    {
                        var centre = origin + d * t;
                        var p = s.Closest(centre);
                        best = t; found = true;
                        hitInfo = new RaycastHit { m_Collider = c, point = p, normal = (centre - p).normalized, distance = t };
                        break;
                    }
                    t += gap;
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            var probe = PhysicsShape.Capsule(position, position, radius);
            return Colliders(layerMask).Where(c => PhysicsShape.Overlap(probe, c.Shape())).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1) => OverlapSphere(position, radius, layerMask).Length > 0;

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -1)
        {
            var probe = PhysicsShape.Box(center, orientation, new Vector3(Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z)));
            return Colliders(layerMask).Where(c => PhysicsShape.Overlap(probe, c.Shape())).ToArray();
        }

        static bool HasBody(Collider c) => c is CharacterController || c.GetComponentInParent<Rigidbody>() != null;

        static void Send(Collider self, string message, object arg)
        {
            if (self.m_Destroyed || self.gameObject == null || self.gameObject.m_Destroyed) return;
            foreach (var c in self.gameObject.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) EngineLoop.CallMessage(mb, message, arg);
        }

        static void Pair(Collider a, Collider b, bool trigger, string phase)
        {
            if (trigger) { Send(a, "OnTrigger" + phase, b); Send(b, "OnTrigger" + phase, a); }
            else { Send(a, "OnCollision" + phase, new Collision { m_Collider = b }); Send(b, "OnCollision" + phase, new Collision { m_Collider = a }); }
        }

        /// <summary>One fixed step: bodies move by their velocity, then touching pairs get enter/stay/exit messages.</summary>
        static void FixedStep()
        {
            float dt = Time.deltaTime;
            foreach (var rb in All<Rigidbody>()) rb.Step(dt);

            var cols = Colliders(-1);
            var shapes = cols.Select(c => c.Shape()).ToList();
            var now = new Dictionary<(int, int), (Collider a, Collider b, bool trigger)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    var key = Key(a, b);
                    if (a.gameObject == b.gameObject || s_Ignored.Contains(key)) continue;
                    var ra = a.GetComponentInParent<Rigidbody>();
                    if (ra != null && ra == b.GetComponentInParent<Rigidbody>()) continue;
                    // A kinematic Rigidbody counts as a body here, so a kinematic body touching a
                    // static non-trigger collider gets OnCollision messages. In Unity, collision
                    // messages need at least one non-kinematic Rigidbody, and such a pair gets
                    // messages only when one of them is a trigger.
                    if (!HasBody(a) && !HasBody(b)) continue;
                    if (PhysicsShape.Overlap(shapes[i], shapes[j])) now[key] = (a, b, a.isTrigger || b.isTrigger);
                }

            foreach (var pair in s_Touching.ToArray())
            {
                if (now.TryGetValue(pair.Key, out var still) && still.trigger == pair.Value.trigger) continue;
                s_Touching.Remove(pair.Key);
                // Disabled, destroyed or ignored colliders leave without a message, as in the engine.
                var (a, b, trigger) = pair.Value;
                if (a.Live && b.Live && !s_Ignored.Contains(pair.Key)) Pair(a, b, trigger, "Exit");
            }
            foreach (var pair in now)
            {
                var (a, b, trigger) = pair.Value;
                // Only trigger pairs get a Stay message here. In Unity, touching non-trigger pairs
                // also get OnCollisionStay each fixed step.
                if (s_Touching.ContainsKey(pair.Key)) { if (trigger) Pair(a, b, true, "Stay"); continue; }
                s_Touching[pair.Key] = pair.Value;
                Pair(a, b, trigger, "Enter");
            }
        }
    }
}
