// Stand-in for Unity's physics, plain: every collider is a sphere around its object, a TerrainCollider
// is the ground plane at its object's height. Written from how the game's scripts call it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// Unity exposes this as the public maxAngularVelocity, also 7 by default; here game code
        /// can't set it.
        /// </summary>
        internal float maxAngularVelocity = 7;
        internal Vector3 force, torque;
        // The body's own pose, as the physics scene has it: taken from the transform when the body is
        // made and at each step, so a transform moved since then doesn't turn relative forces yet.
        internal Quaternion pose;

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(pose * f, mode);
        /// <summary>
        /// One scalar inertia, 0.4 × mass × radius² with the radius taken as at least 1, serves
        /// every axis, so mass 2 and radius 0.5 give 0.4 × 2 × 1 = 0.8; Unity uses an inertia
        /// tensor worked out from the colliders.
        /// </summary>
        internal float Inertia { get { float r = Physics.Radius(this); return mass * Math.Max(1f, r * r) * 0.4f; } }
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: torque += t; break;
                case ForceMode.Acceleration: torque += t * Inertia; break;
                case ForceMode.Impulse: angularVelocity += t / Inertia; break;
                default: angularVelocity += t; break;
            }
        }
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(pose * t, mode);
        public void AddForceAtPosition(Vector3 f, Vector3 at, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(at - worldCenterOfMass, f), mode);
        }
        public void AddExplosionForce(float power, Vector3 at, float radius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = worldCenterOfMass - at;
            float dist = d.magnitude;
            if (radius > 0 && dist > radius) return;
            float scale = radius > 0 ? 1 - dist / radius : 1;
            Vector3 dir = (d + Vector3.up * -upwardsModifier).normalized;
            if (dir.sqrMagnitude == 0) dir = Vector3.up;
            AddForce(dir * power * scale, mode);
        }
        /// <summary>
        /// The centre of mass is always the transform's position here; Unity derives it from the
        /// attached colliders unless centerOfMass is set.
        /// </summary>
        internal Vector3 worldCenterOfMass => transform.position;
        internal override void OnAttach() { Physics.bodies.Add(this); pose = transform.rotation; }
    }

    public class PhysicMaterial : Object
    {
        /// <summary>
        /// Only bounciness is kept; Unity's material also has static and dynamic friction and
        /// combine modes, whereas sliding here always loses speed at one fixed rate.
        /// </summary>
        public float bounciness { get; set; }
    }

    public class Collider : Component
    {
        bool on = true;
        public PhysicMaterial sharedMaterial { get; set; }
        public bool enabled { get => on; set => on = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual float LocalRadius => 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return LocalRadius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal virtual Vector3 Center => transform.position;
        internal override void OnAttach() => Physics.colliders.Add(this);
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override float LocalRadius => radius;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// The box is taken as a sphere whose radius is half its longest side, so a size of (2, 1,
        /// 4) gives radius 2; Unity collides with the actual box.
        /// </summary>
        internal override float LocalRadius => Math.Max(size.x, Math.Max(size.y, size.z)) / 2;
    }

    public class MeshCollider : Collider
    {
        /// <summary>The stand-in's sphere radius (Unity would use the mesh).</summary>
        public float radius { get; set; } = 0.5f;
        internal override float LocalRadius => radius;
    }

    public class TerrainCollider : Collider
    {
        internal float Height => transform.position.y;
    }

    /// <summary>
    /// Only the contact point and normal are filled; Unity's WheelHit also reports the collider
    /// hit, the force and the forward and sideways slip.
    /// </summary>
    public struct WheelHit
    {
        public Vector3 point, normal;
    }

    public class WheelCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        internal float spin;
        internal override float LocalRadius => radius;

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default;
            if (!enabled || !gameObject.activeInHierarchy) return false;
            Vector3 down = -transform.up;
            float reach = WorldRadius + suspensionDistance + 0.05f;
            if (!Physics.Raycast(Center, down, out RaycastHit r, reach + 0.01f, ~0, this)) return false;
            hit = new WheelHit { point = r.point, normal = r.normal };
            return true;
        }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = Center;
            if (GetGroundHit(out WheelHit h)) pos = h.point + transform.up * WorldRadius;
            quat = transform.rotation * Quaternion.Euler(spin, steerAngle, 0);
        }

        /// <summary>
        /// Empty here; in Unity this sets how many substeps the vehicle simulation takes below and
        /// above the speed threshold.
        /// </summary>
        public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelow, int stepsAbove) { }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        internal ContactPoint contact;
        /// <summary>
        /// The index is ignored and the single contact is returned; Unity returns the contact at
        /// that index out of contactCount.
        /// </summary>
        public ContactPoint GetContact(int i) => contact;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider ? collider.transform : null;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct LayerMask
    {
        public int value;
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Terrain", "Tank", "Ceiling", "Projectile" };
        public static int NameToLayer(string name) => Array.IndexOf(names, name) is int i && i >= 0 && name != "" ? i : -1;
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is fixed and private here, whereas Unity's Physics.gravity can be read and set.
        /// </summary>
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { bodies.Clear(); colliders.Clear(); ignored.Clear(); touching.Clear(); }
        internal static void Forget(Component c)
        {
            if (c is Rigidbody b) bodies.Remove(b);
            if (c is Collider k) { colliders.Remove(k); touching.RemoveWhere(p => p.Item1 == (object)k || p.Item2 == (object)k); }
        }

        static bool Live(Collider c) => c && c.enabled && !c.gameObject.asset && c.gameObject.activeInHierarchy;
        static bool Live(Rigidbody b) => b && !b.gameObject.asset && b.gameObject.activeInHierarchy;

        internal static float Radius(Rigidbody b)
        {
            float r = 0;
            foreach (Collider c in OwnColliders(b)) r = Math.Max(r, (c.Center - b.transform.position).magnitude + c.WorldRadius);
            return r;
        }

        static IEnumerable<Collider> OwnColliders(Rigidbody b) => colliders.Where(c => Live(c) && c.attachedRigidbody == (object)b && !(c is TerrainCollider));

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (a == null || b == null) return;
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
            else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody b in bodies.ToArray())
            {
                if (b) b.pose = b.transform.rotation;
                if (!Live(b) || b.isKinematic) { if (b) b.force = b.torque = Vector3.zero; continue; }
                Wheels(b, dt);
                Vector3 v = b.velocity + b.force / b.mass * dt + (b.useGravity ? gravity * dt : Vector3.zero);
                v *= 1f / (1f + b.drag * dt);
                Vector3 w = b.angularVelocity + b.torque / b.Inertia * dt;
                w *= 1f / (1f + b.angularDrag * dt);
                if (w.magnitude > b.maxAngularVelocity) w = w.normalized * b.maxAngularVelocity;
                b.force = b.torque = Vector3.zero;
                RigidbodyConstraints k = b.constraints;
                if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                if ((k & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
                if ((k & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
                if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
                b.velocity = v; b.angularVelocity = w;
                b.transform.position += v * dt;
                if (w.sqrMagnitude > 1e-12f) b.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * b.transform.rotation;
            }
            Contacts();
        }

        // Grounded wheels push along their forward (turned by steerAngle), brake, hold the body against
        // sliding sideways and keep it level; off-centre forces only turn it about its up axis.
        static void Wheels(Rigidbody b, float dt)
        {
            var grounded = new List<(WheelCollider wheel, WheelHit hit)>();
            foreach (WheelCollider wc in OwnColliders(b).OfType<WheelCollider>().ToArray())
            {
                if (wc.GetGroundHit(out WheelHit hit)) grounded.Add((wc, hit));
            }
            if (grounded.Count == 0) return;
            Vector3 up = b.transform.up;
            foreach (var (wc, hit) in grounded)
            {
                Vector3 fwd = Vector3.ProjectOnPlane(wc.transform.rotation * Quaternion.Euler(0, wc.steerAngle, 0) * Vector3.forward, hit.normal).normalized;
                Vector3 side = Vector3.Cross(hit.normal, fwd).normalized;
                float r = Math.Max(0.01f, wc.WorldRadius);
                float along = Vector3.Dot(b.velocity, fwd);
                Vector3 f = fwd * (wc.motorTorque / r);
                if (wc.brakeTorque > 0 && Math.Abs(along) > 1e-4f)
                    f -= fwd * Math.Sign(along) * Math.Min(wc.brakeTorque / r, Math.Abs(along) * b.mass / dt / grounded.Count);
                f -= side * Vector3.Dot(b.velocity, side) * b.mass / dt / grounded.Count;
                b.AddForce(f);
                b.AddTorque(up * Vector3.Dot(Vector3.Cross(wc.Center - b.worldCenterOfMass, f), up));
                wc.spin = (wc.spin + along / r * Mathf.Rad2Deg * dt) % 360;
            }
            float yaw = Vector3.Dot(b.angularVelocity, up) / (1 + 6 * dt);
            b.angularVelocity = up * yaw;
            Vector3 normal = grounded[0].hit.normal;
            float tilt = Vector3.Angle(up, normal);
            if (tilt > 0.01f && tilt < 90) b.transform.rotation = Quaternion.AngleAxis(tilt * Math.Min(1, 10 * dt), Vector3.Cross(up, normal)) * b.transform.rotation;
        }

        static Rigidbody Body(Collider c) => c.attachedRigidbody;

        static void Contacts()
        {
            var now = new HashSet<(Collider, Collider)>();
            var live = colliders.Where(Live).ToArray();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], c = live[j];
                    Rigidbody ra = Body(a), rc = Body(c);
                    if (ra == null && rc == null || ra == (object)rc || ignored.Contains((a, c))) continue;
                    if (a is TerrainCollider && c is TerrainCollider) continue;
                    if ((a is WheelCollider || c is WheelCollider) && !(a is TerrainCollider || c is TerrainCollider)) continue;
                    if (!Touch(a, c, out Vector3 point, out Vector3 normal, out float depth)) continue;
                    // a wheel holds its body up without the collision messages of a solid contact
                    if (!(a is WheelCollider || c is WheelCollider)) now.Add((a, c));
                    // Bounciness combines by taking the larger of the two, so 0.2 against 0.8
                    // bounces with 0.8; Unity's default combine averages them, giving 0.5.
                    float bounce = Math.Max(a.sharedMaterial?.bounciness ?? 0, c.sharedMaterial?.bounciness ?? 0);
                    Resolve(ra, rc, normal, depth, bounce, !(a is WheelCollider || c is WheelCollider));
                }
            foreach (var p in now)
                Notify(p.Item1, p.Item2, touching.Contains(p) ? "OnCollisionStay" : "OnCollisionEnter");
            foreach (var p in touching)
                if (!now.Contains(p) && p.Item1 && p.Item2) Notify(p.Item1, p.Item2, "OnCollisionExit");
            touching = now;
        }

        // normal points from a towards c
        static bool Touch(Collider a, Collider c, out Vector3 point, out Vector3 normal, out float depth)
        {
            if (a is TerrainCollider ta || c is TerrainCollider)
            {
                bool flip = !(a is TerrainCollider);
                TerrainCollider t = flip ? (TerrainCollider)c : (TerrainCollider)a;
                Collider s = flip ? a : c;
                Vector3 sc = s.Center;
                float r = s is WheelCollider w ? w.WorldRadius + w.suspensionDistance : s.WorldRadius;
                depth = t.Height - (sc.y - r);
                point = new Vector3(sc.x, t.Height, sc.z);
                normal = flip ? Vector3.down : Vector3.up;
                return depth > -0.01f;
            }
            Vector3 d = c.Center - a.Center;
            float dist = d.magnitude, rr = a.WorldRadius + c.WorldRadius;
            depth = rr - dist;
            normal = dist > 1e-5f ? d / dist : Vector3.up;
            point = a.Center + normal * (a.WorldRadius - depth / 2);
            return depth > -0.01f;
        }

        static bool Movable(Rigidbody b) => b && !b.isKinematic && (b.constraints & RigidbodyConstraints.FreezePosition) != RigidbodyConstraints.FreezePosition;

        static void Resolve(Rigidbody ra, Rigidbody rc, Vector3 n, float depth, float bounce, bool friction)
        {
            bool ma = Movable(ra), mc = Movable(rc);
            if (!ma && !mc) return;
            float wa = ma ? (mc ? rc.mass / (ra.mass + rc.mass) : 1) : 0, wc = 1 - (ma ? wa : 0);
            if (!mc) wc = 0;
            if (depth > 0)
            {
                if (ma) ra.transform.position -= n * depth * wa;
                if (mc) rc.transform.position += n * depth * wc;
            }
            Vector3 va = ma ? ra.velocity : Vector3.zero, vc = mc ? rc.velocity : Vector3.zero;
            float closing = Vector3.Dot(vc - va, n);
            if (closing >= 0) return;
            if (ma) ra.velocity = Friction(ra.velocity + n * closing * wa * (1 + bounce), n, friction);
            if (mc) rc.velocity = Friction(rc.velocity - n * closing * wc * (1 + bounce), n, friction);
        }

        // Sliding along a contact loses speed as on rough ground
        static Vector3 Friction(Vector3 v, Vector3 n, bool on)
        {
            if (!on) return v;
            Vector3 along = Vector3.ProjectOnPlane(v, n);
            float slow = 0.6f * 9.81f * Time.fixedDeltaTime, speed = along.magnitude;
            return v - (speed <= slow ? along : along / speed * slow);
        }

        static void Notify(Collider a, Collider c, string message)
        {
            Touch(a, c, out Vector3 point, out Vector3 normal, out _);
            Send(a, Body(a), new Collision { collider = c, contact = new ContactPoint { point = point, normal = -normal } }, message);
            Send(c, Body(c), new Collision { collider = a, contact = new ContactPoint { point = point, normal = normal } }, message);
        }

        static void Send(Collider self, Rigidbody body, Collision col, string message)
        {
            if (!self) return;
            Engine.SendToObject(self.gameObject, message, col);
            if (body && body.gameObject != self.gameObject) Engine.SendToObject(body.gameObject, message, col);
        }

        /// <summary>
        /// The default mask ~0 takes in every layer, including Ignore Raycast; Unity's default,
        /// DefaultRaycastLayers, leaves that layer out.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) => Raycast(origin, direction, out hit, float.PositiveInfinity, ~0);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) => Raycast(origin, direction, out hit, maxDistance, ~0);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) => Raycast(origin, direction, out hit, maxDistance, layerMask, null);
        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, ~0);

        internal static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, Collider skip)
        {
            hit = default;
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0) return false;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in colliders.ToArray())
            {
                if (!Live(c) || c is WheelCollider || c == (object)skip || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (skip != null && c.attachedRigidbody != null && c.attachedRigidbody == (object)skip.attachedRigidbody) continue;
                float t; Vector3 normal;
                if (c is TerrainCollider tc)
                {
                    if (Math.Abs(dir.y) < 1e-6f) continue;
                    t = (tc.Height - origin.y) / dir.y;
                    normal = Vector3.up;
                    if (t < 0) continue;
                }
                else
                {
                    Vector3 oc = origin - c.Center;
                    float r = c.WorldRadius, bq = Vector3.Dot(oc, dir), cq = oc.sqrMagnitude - r * r, disc = bq * bq - cq;
                    if (disc < 0 || cq < 0) continue;
                    t = -bq - (float)Math.Sqrt(disc);
                    if (t < 0) continue;
                    normal = (origin + dir * t - c.Center).normalized;
                }
                if (t <= best)
                {
                    best = t; found = true;
                    hit = new RaycastHit { point = origin + dir * t, normal = normal, distance = t, collider = c };
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0) =>
            colliders.Where(c => Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0 &&
                (c is TerrainCollider t ? position.y - radius <= t.Height : (c.Center - position).magnitude <= radius + c.WorldRadius)).ToArray();
    }
}
