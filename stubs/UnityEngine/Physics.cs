// Stand-in for the engine's physics: colliders of simple shapes (sphere, box, capsule, a mesh as its bounds) that the
// queries (Raycast, SphereCast, OverlapSphere ...) answer against, and rigidbodies that the frame loop moves with
// gravity and velocity, pushing dynamic ones out of what they touch and raising the collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }

    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        int m_Mask;

        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        /// <summary>The project's layers: the built-in ones, and the game's own named on first use in the free user slots.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (names)
            {
                var i = Array.IndexOf(names, layerName);
                if (i >= 0) return i;
                // A name that is not defined gives -1 in Unity; this stub instead claims the first
                // free slot from 8 up for it, so any new name gets a layer until all 24 of those
                // slots are taken.
                for (i = 8; i < 32; i++)
                    if (names[i] == null) { names[i] = layerName; return i; }
            }
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            var mask = 0;
            foreach (var n in layerNames)
            {
                var layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float bounciness { get; set; }
        public float dynamicFriction { get; set; } = 0.6f;
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }

        internal static float Combine(PhysicMaterialCombine mode, float a, float b)
        {
            switch (mode)
            {
                case PhysicMaterialCombine.Multiply: return a * b;
                case PhysicMaterialCombine.Minimum: return Mathf.Min(a, b);
                case PhysicMaterialCombine.Maximum: return Mathf.Max(a, b);
                default: return (a + b) * 0.5f;
            }
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    /// <summary>What a collision message carries, seen from the object that receives it.</summary>
    public class Collision
    {
        internal Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            collider = other;
            this.contacts = contacts;
            this.relativeVelocity = relativeVelocity;
        }
        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public abstract class Collider : Component
    {
        bool isEnabled = true;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.ComponentList.OfType<Rigidbody>().FirstOrDefault();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Live { get { return isEnabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; } }

        /// <summary>The closest point of the solid shape to p (p itself when inside).</summary>
        internal abstract Vector3 ClosestSolidPoint(Vector3 p);
        /// <summary>The center and radius of a sphere that stands for this shape when it moves.</summary>
        internal abstract void BoundingSphere(out Vector3 center, out float radius);
        public abstract Bounds bounds { get; }

        internal float DistanceTo(Vector3 p) { return (p - ClosestSolidPoint(p)).magnitude; }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, out hitInfo) && hitInfo.distance > 0f;
        }

        /// <summary>Sweeps a sphere along the ray (sphere tracing on the exact distance): false when it
        /// misses within maxDistance; a start already inside gives distance 0.</summary>
        internal virtual bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            direction = direction.normalized;
            if (direction == Vector3.zero) return false;
            var t = 0f;
            var d = DistanceTo(origin);
            if (d <= radius)
            {
                hit.m_Collider = this;
                hit.normal = -direction;
                return true;
            }
            var tol = Mathf.Max(1e-5f, radius * 1e-4f);
            for (var i = 0; i < 1000; i++)
            {
                var step = d - radius;
                if (step <= tol)
                {
                    var c = origin + direction * t;
                    var surface = ClosestSolidPoint(c);
                    var back = c - direction * Mathf.Max(1e-3f, radius * 0.01f);
                    var n = back - ClosestSolidPoint(back);
                    if (radius > 1e-4f && (c - surface).sqrMagnitude > 1e-12f) n = c - surface;
                    hit.m_Collider = this;
                    hit.point = surface;
                    hit.normal = n.normalized;
                    hit.distance = Mathf.Max(t, 1e-6f);
                    return true;
                }
                t += step;
                if (t > maxDistance) return false;
                d = DistanceTo(origin + direction * t);
            }
            return false;
        }

        internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }
        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal float WorldRadius { get { return radius * MaxAbs(transform.lossyScale); } }

        internal override Vector3 ClosestSolidPoint(Vector3 p)
        {
            var c = WorldCenter;
            var d = p - c;
            var r = WorldRadius;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }
        internal override void BoundingSphere(out Vector3 c, out float r) { c = WorldCenter; r = WorldRadius; }
        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * 2f * WorldRadius); } }

        internal override bool Cast(Vector3 origin, Vector3 direction, float castRadius, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            direction = direction.normalized;
            var c = WorldCenter;
            var r = WorldRadius;
            var R = r + castRadius;
            var oc = origin - c;
            if (oc.sqrMagnitude <= R * R)
            {
                hit.m_Collider = this;
                hit.normal = -direction;
                return true;
            }
            var b = Vector3.Dot(oc, direction);
            var disc = b * b - (oc.sqrMagnitude - R * R);
            if (b > 0f || disc < 0f) return false;
            var t = -b - Mathf.Sqrt(disc);
            if (t > maxDistance) return false;
            var n = (origin + direction * t - c).normalized;
            hit.m_Collider = this;
            hit.normal = n;
            hit.point = c + n * r;
            hit.distance = Mathf.Max(t, 1e-6f);
            return true;
        }
    }

    /// <summary>The oriented box of a BoxCollider, and of a MeshCollider (its mesh's bounds).</summary>
    static class OrientedBox
    {
        static Vector3 HalfExtents(Transform t, Vector3 size) { return Collider.Abs(Vector3.Scale(size, t.lossyScale)) * 0.5f; }

        public static Vector3 ClosestSolidPoint(Transform t, Vector3 center, Vector3 size, Vector3 p)
        {
            var rot = t.rotation;
            var c = t.TransformPoint(center);
            var h = HalfExtents(t, size);
            var local = Quaternion.Inverse(rot) * (p - c);
            var clamped = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
            return clamped == local ? p : c + rot * clamped;
        }

        public static void BoundingSphere(Transform t, Vector3 center, Vector3 size, out Vector3 c, out float r)
        {
            c = t.TransformPoint(center);
            r = Collider.MaxAbs(HalfExtents(t, size));
        }

        public static Bounds Bounds(Transform t, Vector3 center, Vector3 size)
        {
            var rot = t.rotation;
            var h = HalfExtents(t, size);
            var ext = Collider.Abs(rot * new Vector3(h.x, 0f, 0f)) + Collider.Abs(rot * new Vector3(0f, h.y, 0f)) + Collider.Abs(rot * new Vector3(0f, 0f, h.z));
            return new Bounds(t.TransformPoint(center), ext * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 ClosestSolidPoint(Vector3 p) { return OrientedBox.ClosestSolidPoint(transform, center, size, p); }
        internal override void BoundingSphere(out Vector3 c, out float r) { OrientedBox.BoundingSphere(transform, center, size, out c, out r); }
        public override Bounds bounds { get { return OrientedBox.Bounds(transform, center, size); } }
    }

    /// <summary>A mesh collider answers as the box of its mesh's bounds.</summary>
    public class MeshCollider : Collider
    {
        Mesh mesh;
        public Mesh sharedMesh
        {
            get
            {
                if (mesh == null && gameObject != null) mesh = gameObject.ComponentList.OfType<MeshFilter>().FirstOrDefault()?.sharedMesh;
                return mesh;
            }
            set { mesh = value; }
        }
        Vector3 MeshCenter { get { return sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero; } }
        Vector3 MeshSize { get { return sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero; } }
        internal override Vector3 ClosestSolidPoint(Vector3 p) { return OrientedBox.ClosestSolidPoint(transform, MeshCenter, MeshSize, p); }
        internal override void BoundingSphere(out Vector3 c, out float r) { OrientedBox.BoundingSphere(transform, MeshCenter, MeshSize, out c, out r); }
        public override Bounds bounds { get { return OrientedBox.Bounds(transform, MeshCenter, MeshSize); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis of the capsule: 0 x, 1 y, 2 z.</summary>
        public int direction { get; set; } = 1;

        void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            var scale = Abs(transform.lossyScale);
            var axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            var axisScale = scale[direction];
            r = radius * Mathf.Max(scale[(direction + 1) % 3], scale[(direction + 2) % 3]);
            var half = Mathf.Max(0f, height * axisScale * 0.5f - r);
            var c = transform.TransformPoint(center);
            var worldAxis = transform.rotation * axis;
            a = c - worldAxis * half;
            b = c + worldAxis * half;
        }

        internal override Vector3 ClosestSolidPoint(Vector3 p)
        {
            Segment(out var a, out var b, out var r);
            var ab = b - a;
            var t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
            var q = a + ab * t;
            var d = p - q;
            return d.sqrMagnitude <= r * r ? p : q + d.normalized * r;
        }
        internal override void BoundingSphere(out Vector3 c, out float r)
        {
            Segment(out var a, out var b, out var cr);
            c = (a + b) * 0.5f;
            r = cr + (b - a).magnitude * 0.5f;
        }
        public override Bounds bounds
        {
            get
            {
                Segment(out var a, out var b, out var r);
                var bb = new Bounds(a, Vector3.one * 2f * r);
                bb.Encapsulate(new Bounds(b, Vector3.one * 2f * r));
                return bb;
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        /// <summary>The spin that friction at a contact (offset from the center) gives a body of that radius, with a solid sphere's inertia.</summary>
        internal static Vector3 Turn(Vector3 offset, float radius, Vector3 friction)
        {
            return radius > 1e-4f ? Vector3.Cross(offset, friction) / (0.4f * radius * radius) : Vector3.zero;
        }

        internal void Integrate(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            // The angular drag is fixed at 0.05, Unity's default, because this stub has no
            // angularDrag to change it.
            angularVelocity *= Mathf.Clamp01(1f - 0.05f * dt);
            transform.position += velocity * dt;
            var w = angularVelocity;
            if (w.sqrMagnitude > 0f)
                transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
        }
    }

    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);
        internal const int AllLayers = ~0;

        static readonly HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();
        static float pending;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction triggers)
        {
            // UseGlobal always counts triggers here; Unity follows Physics.queriesHitTriggers for
            // it, which is true by default but can be turned off.
            var withTriggers = triggers != QueryTriggerInteraction.Ignore;
            foreach (var go in GameObject.All.ToArray())
            {
                if (((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy) continue;
                foreach (var c in go.ComponentList.OfType<Collider>())
                    if (c.Live && (withTriggers || !c.isTrigger)) yield return c;
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>The nearest collider the sphere meets on its way; colliders it starts inside are not hit.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            var found = false;
            foreach (var c in Colliders(layerMask, queryTriggerInteraction))
            {
                if (!c.Cast(origin, direction, radius, maxDistance, out var hit) || hit.distance <= 0f) continue;
                if (!found || hit.distance < hitInfo.distance) { hitInfo = hit; found = true; }
            }
            return found;
        }

        /// <summary>Every collider the sphere meets; those it starts inside come with distance 0 and point zero.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask, queryTriggerInteraction))
                if (c.Cast(origin, direction, radius, maxDistance, out var hit)) hits.Add(hit);
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Colliders(layerMask, queryTriggerInteraction).Where(c => c.DistanceTo(position) <= radius).ToArray();
        }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var n = 0;
            foreach (var c in Colliders(layerMask, queryTriggerInteraction))
            {
                if (n >= results.Length) break;
                if (c.DistanceTo(position) <= radius) results[n++] = c;
            }
            return n;
        }

        /// <summary>Advances the rigidbodies by the frame's time in fixed steps (the frame loop calls it).</summary>
        internal static void Advance(float dt)
        {
            pending += dt;
            var step = Mathf.Max(Time.fixedDeltaTime, 1e-4f);
            for (var i = 0; pending >= step && i < 50; i++)
            {
                pending -= step;
                Simulate(step);
            }
        }

        /// <summary>One physics step: moves the dynamic rigidbodies, pushes them out of the colliders they run
        /// into (bouncing by their materials), and sends the collision and trigger messages.</summary>
        internal static void Simulate(float step)
        {
            var all = Colliders(AllLayers, QueryTriggerInteraction.Collide).ToList();
            foreach (var go in GameObject.All.ToArray())
                if (go.activeInHierarchy)
                    foreach (var rb in go.ComponentList.OfType<Rigidbody>().ToArray())
                        if (!rb.isKinematic && !rb.destroyed) rb.Integrate(step);

            // Only Enter messages (pair new this step) and Exit messages (pair gone) come from
            // these pairs here, whereas Unity also sends OnCollisionStay and OnTriggerStay on
            // every step a pair keeps touching.
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (var a in all)
            {
                var rbA = a.attachedRigidbody;
                if (rbA == null) continue;
                foreach (var b in all)
                {
                    if (a == b) continue;
                    var rbB = b.attachedRigidbody;
                    if (rbB == rbA) continue;
                    var trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && rbA.isKinematic) continue;
                    if (rbB != null && rbB.GetInstanceID() < rbA.GetInstanceID() && (trigger || !rbB.isKinematic)) continue;
                    // The moving collider A is taken as its bounding sphere and tested against B's
                    // exact shape, where Unity collides the real shapes: a unit box counts here as
                    // a sphere of radius 0.5, so its corners sink into what it touches.
                    a.BoundingSphere(out var center, out var radius);
                    var surface = b.ClosestSolidPoint(center);
                    var gap = center - surface;
                    var dist = gap.magnitude;
                    if (dist > radius) continue;
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(pair);
                    if (trigger)
                    {
                        if (!contacts.Contains(pair)) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
                        continue;
                    }
                    Vector3 normal;
                    if (dist > 1e-6f) normal = gap / dist;
                    else
                    {
                        var bc = b.bounds.center;
                        normal = (center - bc).sqrMagnitude > 1e-12f ? (center - bc).normalized : Vector3.up;
                    }
                    var depth = dist > 1e-6f ? radius - dist : radius;
                    var relative = rbA.velocity - (rbB != null ? rbB.velocity : Vector3.zero);
                    if (!rbA.isKinematic)
                    {
                        // A dynamic pair shares the push and the impulse by mass; the impulse at the contact
                        // turns each body by its offset from the body's center.
                        var dynamicB = rbB != null && !rbB.isKinematic;
                        var shareA = dynamicB ? rbB.mass / (rbA.mass + rbB.mass) : 1f;
                        rbA.transform.position += normal * depth * shareA;
                        if (dynamicB) rbB.transform.position -= normal * depth * (1f - shareA);
                        var vn = Vector3.Dot(relative, normal);
                        if (vn < 0f)
                        {
                            var ma = a.sharedMaterial ?? new PhysicMaterial();
                            var mb = b.sharedMaterial ?? new PhysicMaterial();
                            // The larger enum value wins, so Minimum (2) outranks Multiply (1);
                            // Unity ranks them Average < Minimum < Multiply < Maximum, so a
                            // Minimum material against a Multiply one combines differently here.
                            var e = PhysicMaterial.Combine(ma.bounceCombine > mb.bounceCombine ? ma.bounceCombine : mb.bounceCombine, ma.bounciness, mb.bounciness);
                            var f = PhysicMaterial.Combine(ma.frictionCombine > mb.frictionCombine ? ma.frictionCombine : mb.frictionCombine, ma.dynamicFriction, mb.dynamicFriction);
                            var friction = -(relative - normal * vn) * Mathf.Clamp01(f * step * 10f);
                            var change = -normal * vn * (1f + Mathf.Clamp01(e)) + friction;
                            rbA.velocity += change * shareA;
                            rbA.angularVelocity += Rigidbody.Turn(surface - center, radius, friction * shareA);
                            if (dynamicB)
                            {
                                b.BoundingSphere(out var centerB, out var radiusB);
                                rbB.velocity -= change * (1f - shareA);
                                rbB.angularVelocity += Rigidbody.Turn(surface - centerB, radiusB, friction * (shareA - 1f));
                            }
                        }
                    }
                    if (!contacts.Contains(pair))
                    {
                        var contactA = new ContactPoint(surface, normal);
                        var contactB = new ContactPoint(surface, -normal);
                        Send(a, "OnCollisionEnter", new Collision(b, new[] { contactA }, relative));
                        Send(b, "OnCollisionEnter", new Collision(a, new[] { contactB }, -relative));
                    }
                }
            }
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList())
            {
                var trigger = pair.Key.isTrigger || pair.Value.isTrigger;
                if (trigger) { Send(pair.Key, "OnTriggerExit", pair.Value); Send(pair.Value, "OnTriggerExit", pair.Key); }
                else
                {
                    Send(pair.Key, "OnCollisionExit", new Collision(pair.Value, new ContactPoint[0], Vector3.zero));
                    Send(pair.Value, "OnCollisionExit", new Collision(pair.Key, new ContactPoint[0], Vector3.zero));
                }
            }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Send(Collider to, string message, object argument)
        {
            if (to == null || to.destroyed || to.gameObject == null) return;
            to.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            var rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) rb.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset()
        {
            contacts.Clear();
            pending = 0f;
        }
    }
}
