// Stand-in for the Unity engine's physics, plain: rigidbodies integrate forces, gravity, drag and
// constraints; box and sphere colliders answer raycasts and send trigger enter/exit. No contact response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        internal Vector3 force;
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 f) { force += f; }

        /// <summary>
        /// There is no angular velocity, so the FreezeRotation flags have no effect and the body
        /// never turns, unlike Unity's Rigidbody.
        /// </summary>
        internal void Step(float dt)
        {
            Vector3 v = velocity + force / mass * dt;
            if (useGravity) v += Physics.gravity * dt;
            v *= Math.Max(0, 1 - drag * dt);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            velocity = v;
            force = Vector3.zero;
            transform.position += v * dt;
        }
    }

    public abstract class Collider : Component
    {
        static int count;
        internal readonly int id = ++count;
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>Distance along the (unit) ray to the surface, or -1 when missed or started inside.</summary>
        internal abstract float Cast(Vector3 origin, Vector3 direction);
        internal abstract (Vector3 min, Vector3 max) Bounds();
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        internal override float Cast(Vector3 origin, Vector3 direction)
        {
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint(origin), d = toLocal.MultiplyVector(direction);
            Vector3 min = center - size / 2, max = center + size / 2;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z, da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z, hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                if (Math.Abs(da) < 1E-9f)
                {
                    if (oa < lo || oa > hi) return -1;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0 ? near : -1;
        }

        internal override (Vector3, Vector3) Bounds()
        {
            Matrix4x4 toWorld = transform.localToWorldMatrix;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = toWorld.MultiplyPoint(center + Vector3.Scale(size / 2, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return (min, max);
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        internal override float Cast(Vector3 origin, Vector3 direction)
        {
            Vector3 oc = origin - WorldCenter;
            float b = Vector3.Dot(oc, direction), c = oc.sqrMagnitude - WorldRadius * WorldRadius;
            float disc = b * b - c;
            if (disc < 0) return -1;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0 ? t : -1;
        }

        internal override (Vector3, Vector3) Bounds()
        {
            Vector3 r = Vector3.one * WorldRadius;
            return (WorldCenter - r, WorldCenter + r);
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static bool[,] ignoredLayers = new bool[32, 32];
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>The project's layer collision matrix.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
            Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float t = c.Cast(origin, direction);
                if (t >= 0 && t <= best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = origin + direction * t };
                }
            }
            return hitInfo.collider != null;
        }

        static List<Collider> Colliders() => Engine.objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).ToArray())
                body.Step(dt);

            List<Collider> all = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in all.Where(c => c.attachedRigidbody != null))
                foreach (Collider b in all)
                {
                    // Pairs where neither collider is a trigger are skipped, so no
                    // OnCollisionEnter, OnCollisionStay or OnCollisionExit is ever sent, unlike
                    // Unity.
                    if (a == b || (!a.isTrigger && !b.isTrigger) || ignoredLayers[a.gameObject.layer, b.gameObject.layer]) continue;
                    if (b.attachedRigidbody == a.attachedRigidbody || !Overlap(a, b)) continue;
                    now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            // Only enter and exit are sent, unlike Unity, which also sends OnTriggerStay on every
            // physics step while a pair keeps overlapping.
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Send(pair, "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && all.Contains(p.Item1) && all.Contains(p.Item2)).ToList())
                Send(pair, "OnTriggerExit");
            touching = now;
        }

        static void Send((Collider a, Collider b) pair, string message)
        {
            Notify(pair.a, pair.b, message);
            Notify(pair.b, pair.a, message);
        }

        static void Notify(Collider self, Collider other, string message)
        {
            if (self.destroyed || other.destroyed) return;
            Engine.SendMessage(self.gameObject, message, other);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Engine.SendMessage(body.gameObject, message, other);
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return Vector3.Distance(sa.WorldCenter, sb.WorldCenter) < sa.WorldRadius + sb.WorldRadius;
            if (a is SphereCollider s) return SphereBox(s, b);
            if (b is SphereCollider s2) return SphereBox(s2, a);
            // Boxes are tested by their world axis-aligned bounds, so a rotated box reports
            // overlaps in its corners' empty space, unlike Unity, which tests the oriented box;
            // SphereBox uses the same bounds.
            var (amin, amax) = a.Bounds();
            var (bmin, bmax) = b.Bounds();
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        static bool SphereBox(SphereCollider s, Collider box)
        {
            var (min, max) = box.Bounds();
            Vector3 c = s.WorldCenter;
            Vector3 closest = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
            return Vector3.Distance(c, closest) < s.WorldRadius;
        }
    }
}
