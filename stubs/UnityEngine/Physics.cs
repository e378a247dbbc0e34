// Stand-in for the Unity engine's physics (UnityEngine): boxes and spheres, raycasts, a plain rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        int mask;
        /// <summary>
        /// Read-only here, while Unity's LayerMask.value can also be set.
        /// </summary>
        public int value => mask;

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int v) { return new LayerMask { mask = v }; }

        // The host declares the project's own layers.
        public static void SetLayerName(int layer, string name) { names[layer] = name ?? ""; }
        public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name); }

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0)
                    m |= 1 << l;
            }
            return m;
        }
    }

    // A collider's world shape: an axis-aligned box (centre, half extents) or a sphere (radius in e.x).
    internal struct Shape
    {
        public Vector3 c, e;
        public bool sphere;
        public Vector3 min => c - e;
        public Vector3 max => c + e;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal virtual Shape GetShape() { return Box(Vector3.zero, Vector3.zero); }

        // Sizes scale with lossyScale; rotation is ignored for sizes (boxes stay axis-aligned).
        internal Shape Box(Vector3 center, Vector3 size)
        {
            Vector3 s = transform.lossyScale;
            return new Shape
            {
                c = transform.TransformPoint(center),
                e = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f
            };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Shape GetShape() { return Box(center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Shape { c = transform.TransformPoint(center), e = new Vector3(r, r, r), sphere = true };
        }
    }

    // Treated as the box around it.
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        public int direction = 1;

        internal override Shape GetShape()
        {
            Vector3 size = new Vector3(radius, radius, radius) * 2;
            size[direction] = Math.Max(height, radius * 2);
            return Box(center, size);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float drag, angularDrag = 0.05f, mass = 1;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        // Forces wait for the next step, as in the engine: accelerations and velocity changes.
        Vector3 accel, deltaV;

        /// <summary>
        /// Here position can only be read and rotation only written, while Unity's Rigidbody lets
        /// both be read and written.
        /// </summary>
        public Vector3 position => transform.position;
        public Quaternion rotation { set { transform.rotation = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force) accel += force / mass;
            else if (mode == ForceMode.Acceleration) accel += force;
            else if (mode == ForceMode.Impulse) deltaV += force / mass;
            else deltaV += force;
        }

        public void MoveRotation(Quaternion q) { transform.rotation = q; }

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                Vector3 v = velocity + accel * dt + deltaV;
                if (useGravity)
                    v += Physics.gravity * dt;
                v *= 1f / (1f + drag * dt);
                Vector3 w = angularVelocity * (1f / (1f + angularDrag * dt));
                var k = constraints;
                if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                if ((k & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
                if ((k & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
                if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
                velocity = v;
                angularVelocity = w;
                transform.position += v * dt;
                float angle = w.magnitude * dt;
                if (angle > 0)
                    transform.rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, w) * transform.rotation;
            }
            accel = deltaV = Vector3.zero;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
    }

    public class Collision
    {
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; }
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float ContactOffset = 0.01f;

        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // Collider pairs that overlapped at the last step.
        static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

        // Layer pairs that neither collide nor trigger: the project's layer collision matrix.
        static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        // For the host's fresh start: the default gravity, no overlaps remembered, every layer meets every layer.
        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0);
            overlaps.Clear();
            ignoredLayers.Clear();
        }

        static (int, int) LayerPair(int layer1, int layer2) { return (Math.Min(layer1, layer2), Math.Max(layer1, layer2)); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var pair = LayerPair(layer1, layer2);
            if (ignore)
                ignoredLayers.Add(pair);
            else
                ignoredLayers.Remove(pair);
        }

        static List<Collider> Live(int layerMask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                    list.Add(c);
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // The nearest collider along the ray; one that holds the origin is not hit. Triggers are hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
                return false;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Live(layerMask))
            {
                if (RayShape(origin, d, c.GetShape(), out float t) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + d * t, distance = t, collider = c };
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0)
        {
            var probe = new Shape { c = position, e = new Vector3(radius, radius, radius), sphere = true };
            var found = new List<Collider>();
            foreach (Collider c in Live(layerMask))
                if (Penetration(c.GetShape(), probe, out _, out _) >= 0)
                    found.Add(c);
            return found.ToArray();
        }

        // One fixed step: move the bodies, report pairs that start to overlap, push bodies out of solids.
        public static void Simulate(float step)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                body.Integrate(step);

            List<Collider> cols = Live(~0);
            int count = cols.Count;
            var bodies = new Rigidbody[count];
            var shapes = new Shape[count];
            var moving = new bool[count];
            for (int i = 0; i < count; i++)
            {
                bodies[i] = cols[i].attachedRigidbody;
                moving[i] = Dynamic(bodies[i]) != null;
                shapes[i] = cols[i].GetShape();
            }

            var now = new HashSet<(Collider, Collider)>();
            var solid = new List<(Collider, Collider)>();
            var events = new List<(Collider, string, object)>();
            for (int i = 0; i < count; i++)
            {
                Vector3 lo = shapes[i].min, hi = shapes[i].max;
                for (int j = i + 1; j < count; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ReferenceEquals(ra, rb))
                        continue;
                    Collider a = cols[i], b = cols[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Collisions need a moving body; triggers any body.
                    if (!trigger && !moving[i] && !moving[j])
                        continue;
                    Vector3 lo2 = shapes[j].min, hi2 = shapes[j].max;
                    const float m = ContactOffset;
                    if (lo.x > hi2.x + m || lo2.x > hi.x + m || lo.y > hi2.y + m || lo2.y > hi.y + m
                        || lo.z > hi2.z + m || lo2.z > hi.z + m)
                        continue;
                    if (ignoredLayers.Contains(LayerPair(a.gameObject.layer, b.gameObject.layer)))
                        continue;
                    if (Penetration(shapes[i], shapes[j], out _, out Vector3 p) <= -ContactOffset)
                        continue;
                    now.Add((a, b));
                    if (!trigger)
                        solid.Add((a, b));
                    // Only Enter messages are ever sent here; unlike Unity, this stub sends no
                    // OnTriggerStay, OnTriggerExit, OnCollisionStay or OnCollisionExit.
                    if (overlaps.Contains((a, b)) || overlaps.Contains((b, a)))
                        continue;
                    if (trigger)
                    {
                        events.Add((a, "OnTriggerEnter", b));
                        events.Add((b, "OnTriggerEnter", a));
                    }
                    else
                    {
                        events.Add((a, "OnCollisionEnter", Hit(b, p)));
                        events.Add((b, "OnCollisionEnter", Hit(a, p)));
                    }
                }
            }
            overlaps = now;
            foreach ((Collider c, string message, object arg) in events)
                Send(c, message, arg);

            foreach ((Collider a, Collider b) in solid)
            {
                if (!a || !b || !a.enabled || !b.enabled || a.isTrigger || b.isTrigger)
                    continue;
                Rigidbody ra = Dynamic(a.attachedRigidbody), rb = Dynamic(b.attachedRigidbody);
                // A body does not push against its own children (or parents).
                if ((ra == null && rb == null) || (ra != null && Under(b.transform, ra.transform))
                    || (rb != null && Under(a.transform, rb.transform)))
                    continue;
                float pen = Penetration(a.GetShape(), b.GetShape(), out Vector3 n, out _);
                if (pen <= 0)
                    continue;
                if (ra != null && rb != null)
                    pen *= 0.5f;
                Push(ra, n, pen);
                Push(rb, -n, pen);
            }
        }

        static Rigidbody Dynamic(Rigidbody r) { return r != null && !r.isKinematic ? r : null; }

        static bool Under(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
                if (t == root)
                    return true;
            return false;
        }

        static void Push(Rigidbody r, Vector3 n, float depth)
        {
            if (r == null)
                return;
            r.transform.position += n * depth;
            float into = Vector3.Dot(r.velocity, n);
            if (into >= 0)
                return;
            r.velocity -= n * into;
            // Friction of the engine's default material (0.6): what is left, the sliding, slows by 0.6 of the speed stopped.
            float speed = r.velocity.magnitude;
            if (speed > 0)
                r.velocity *= 1f - Math.Min(1f, 0.6f * -into / speed);
        }

        static Collision Hit(Collider other, Vector3 p)
        {
            return new Collision { collider = other, contacts = new[] { new ContactPoint { point = p } } };
        }

        // To the collider's object and to its body's object when that is another one.
        static void Send(Collider c, string message, object arg)
        {
            if (!c)
                return;
            GameObject go = c.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody r = c.attachedRigidbody;
            if (r != null && r.gameObject != go)
                r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // Depth of overlap (negative: the gap), n the way out of b for a, p a contact point.
        static float Penetration(Shape a, Shape b, out Vector3 n, out Vector3 p)
        {
            if (a.sphere && b.sphere)
            {
                Vector3 d = a.c - b.c;
                float m = d.magnitude;
                n = m > 1e-6f ? d / m : Vector3.up;
                p = b.c + n * b.e.x;
                return a.e.x + b.e.x - m;
            }
            if (a.sphere || b.sphere)
            {
                bool flip = b.sphere;
                Shape s = flip ? b : a, box = flip ? a : b;
                Vector3 q = Vector3.Min(Vector3.Max(s.c, box.min), box.max);
                Vector3 d = s.c - q;
                float m = d.magnitude;
                if (m > 1e-6f)
                {
                    n = flip ? -d / m : d / m;
                    p = q;
                    return s.e.x - m;
                }
                s.sphere = false;   // centre inside the box: as boxes
                return Penetration(flip ? box : s, flip ? s : box, out n, out p);
            }
            Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max), o = hi - lo;
            int axis = o.x <= o.y && o.x <= o.z ? 0 : o.y <= o.z ? 1 : 2;
            n = Vector3.zero;
            n[axis] = a.c[axis] >= b.c[axis] ? 1 : -1;
            p = (lo + hi) * 0.5f;
            return o[axis];
        }

        // Entry distance along a unit direction; no hit when the origin is inside the shape.
        static bool RayShape(Vector3 o, Vector3 d, Shape s, out float t)
        {
            t = 0;
            if (s.sphere)
            {
                Vector3 m = o - s.c;
                float b = Vector3.Dot(m, d), c = m.sqrMagnitude - s.e.x * s.e.x, disc = b * b - c;
                if (c <= 0 || b > 0 || disc < 0)
                    return false;
                t = -b - MathF.Sqrt(disc);
                return true;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 lo = s.min, hi = s.max;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    axis = i;
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (axis < 0 || near < 0 || near > far)
                return false;
            t = near;
            return true;
        }
    }
}
