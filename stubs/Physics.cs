// Stand-in for the Unity engine: plain physics (boxes, raycasts, triggers, rigidbody and
// character-controller motion; no collision response).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezeRotation = 112, FreezeAll = 126 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Size => Vector3.one;

        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;
        internal Vector3 WorldCenter => transform.TransformPoint(Center);
        internal Vector3 Half
        {
            get
            {
                Vector3 s = Vector3.Scale(Size, transform.lossyScale) * 0.5f;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            }
        }
        internal Vector3[] Axes => new[] { transform.right, transform.up, transform.forward };
        internal bool Moving => GetComponentInParent<Rigidbody>() != null || GetComponentInParent<CharacterController>() != null;

        // The box's extent along a world axis.
        internal float Radius(Vector3 axis)
        {
            Vector3 h = Half;
            Vector3[] a = Axes;
            return h.x * Math.Abs(Vector3.Dot(a[0], axis)) + h.y * Math.Abs(Vector3.Dot(a[1], axis)) + h.z * Math.Abs(Vector3.Dot(a[2], axis));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => center;
        internal override Vector3 Size => size;
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2f;
        public float radius = 0.5f;
        public bool isGrounded { get; private set; }
        internal override Vector3 Center => center;
        internal override Vector3 Size => new Vector3(2f * radius, height, 2f * radius);

        /// <summary>
        /// Unlike Unity's CharacterController, which blocks and slides against colliders on every
        /// side, this stub only lifts the controller onto the top face of a non-trigger collider it
        /// overlaps when its bottom started above that top, and it sets isGrounded only in that
        /// case, so walls never stop horizontal motion.
        /// </summary>
        public void Move(Vector3 motion)
        {
            float bottomBefore = WorldCenter.y - Radius(Vector3.up);
            transform.position += motion;
            isGrounded = false;
            foreach (var c in Physics.All().Where(c => !c.isTrigger && c != this && !c.transform.IsChildOf(transform)))
            {
                Vector3 p = WorldCenter, cc = c.WorldCenter;
                if (Math.Abs(p.x - cc.x) > c.Radius(Vector3.right) + radius || Math.Abs(p.z - cc.z) > c.Radius(Vector3.forward) + radius) continue;
                float top = cc.y + c.Radius(Vector3.up), bottom = p.y - Radius(Vector3.up);
                if (bottomBefore < top - 0.01f) continue;
                if (bottom < top) transform.position += Vector3.up * (top - bottom);
                if (bottom < top + 0.01f) isGrounded = true;
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;
        public bool freezeRotation;
        public float linearDamping, angularDamping = 0.05f;
        public Vector3 linearVelocity, angularVelocity;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void WakeUp() { }

        /// <summary>
        /// Unity adds forces during the next physics step, but this stub changes linearVelocity at
        /// once, so a read right after AddForce already sees the new speed.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Force) force *= Time.fixedDeltaTime / mass;
            else if (mode == ForceMode.Acceleration) force *= Time.fixedDeltaTime;
            else if (mode == ForceMode.Impulse) force /= mass;
            linearVelocity += force;
        }

        /// <summary>
        /// Unlike Unity, this stub never applies angularVelocity, constraints or interpolation, and
        /// bodies pass through each other because nothing resolves collisions.
        /// </summary>
        internal void Step(float dt)
        {
            if (isKinematic) return;
            if (useGravity) linearVelocity += Physics.gravity * dt;
            linearVelocity *= Math.Max(0f, 1f - linearDamping * dt);
            transform.position += linearVelocity * dt;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<Collider> All() => Host.Objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction).FirstOrDefault();
            return hitInfo.collider != null;
        }

        /// <summary>All hits along the ray, nearest first; a collider the ray starts inside is skipped.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in All())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                // Every collider, the CharacterController's capsule included, is tested as an
                // oriented box here, whereas Unity uses each collider's real shape.
                Vector3 d = ray.origin - c.WorldCenter, h = c.Half;
                Vector3[] axes = c.Axes;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float o = Vector3.Dot(d, axes[i]), dir = Vector3.Dot(ray.direction, axes[i]), ext = i == 0 ? h.x : i == 1 ? h.y : h.z;
                    if (Math.Abs(dir) < 1e-8f) { if (Math.Abs(o) > ext) far = float.NegativeInfinity; continue; }
                    float t1 = (-ext - o) / dir, t2 = (ext - o) / dir;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near > far || near < 0f || near > maxDistance) continue;
                hits.Add(new RaycastHit { collider = c, distance = near, point = ray.origin + ray.direction * near });
            }
            return hits.OrderBy(hit => hit.distance).ToArray();
        }

        static bool Overlap(Collider a, Collider b)
        {
            var axes = new List<Vector3>(a.Axes.Concat(b.Axes));
            foreach (var x in a.Axes) foreach (var y in b.Axes) axes.Add(Vector3.Cross(x, y));
            Vector3 d = b.WorldCenter - a.WorldCenter;
            foreach (var axis in axes)
            {
                if (axis.sqrMagnitude < 1e-8f) continue;
                Vector3 n = axis.normalized;
                if (Math.Abs(Vector3.Dot(d, n)) > a.Radius(n) + b.Radius(n)) return false;
            }
            return true;
        }

        internal static void Step(float dt)
        {
            foreach (var rb in Host.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
                rb.Step(dt);

            var colliders = All().Select(c => (c, moving: c.Moving, body: c.GetComponentInParent<Rigidbody>())).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if (!(a.c.isTrigger || b.c.isTrigger) || !(a.moving || b.moving)) continue;
                    if (a.body != null && a.body == b.body) continue; // colliders of one rigidbody don't meet
                    if (Overlap(a.c, b.c)) now.Add((a.c, b.c));
                }
            // Only enter and exit messages are sent; Unity also sends OnTriggerStay on each
            // physics step while a pair keeps overlapping.
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Notify(pair, "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList()) Notify(pair, "OnTriggerExit");
            touching = now;
        }

        static void Notify((Collider a, Collider b) pair, string message)
        {
            foreach (var mb in pair.a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (!pair.b.destroyed && !mb.destroyed) Host.Send(mb, message, pair.b);
            foreach (var mb in pair.b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (!pair.a.destroyed && !mb.destroyed) Host.Send(mb, message, pair.a);
        }

        internal static void Reset() => touching.Clear();
    }
}
