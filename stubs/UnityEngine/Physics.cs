/*
 * Stand-in for the Unity engine's physics, on boxes only: BoxCollider, CharacterController (a box of
 * its radius and height), Rigidbody (kept state), Physics.Raycast, the controller's Move with
 * OnControllerColliderHit, and OnTriggerEnter/OnTriggerExit for what the moving character touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Tests colliders as world axis-aligned boxes built from eight transformed corners, and moves
    /// the character and raises trigger messages by overlap checks on those boxes.
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalSize { get; }

        internal Vector3[] Corners()
        {
            Vector3 c = LocalCenter, h = LocalSize / 2;
            var list = new Vector3[8];
            for (int i = 0; i < 8; i++)
                list[i] = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
            return list;
        }

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3[] cs = Corners();
            min = max = cs[0];
            foreach (Vector3 p in cs)
                for (int a = 0; a < 3; a++) { min[a] = Math.Min(min[a], p[a]); max[a] = Math.Max(max[a], p[a]); }
        }

        public Bounds bounds { get { Vector3 min, max; Bounds(out min, out max); return new Bounds { center = (min + max) / 2, size = max - min }; } }

        internal bool Live { get { return enabled && !m_destroyed && gameObject.activeInHierarchy; } }
    }

    public struct Bounds
    {
        public Vector3 center, size;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    /// <summary>
    /// AddForce only appends to forces and useGravity is only stored; nothing here moves the body,
    /// unlike Unity's Rigidbody.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool useGravity = true;

        public readonly List<Vector3> forces = new List<Vector3>();
        public void AddForce(Vector3 force) { forces.Add(force); }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
        public CharacterController controller;
        public Vector3 moveDirection;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float height = 2f, radius = 0.5f;
        public bool isGrounded;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return new Vector3(radius * 2, height, radius * 2); } }

        /// <summary>Moves axis by axis (y, x, z), stopping at solid colliders it would enter.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // No step offset, slope limit or skin width is applied, which Unity's controller uses
            // for climbing steps and slopes.
            CollisionFlags flags = CollisionFlags.None;
            isGrounded = false;
            var hits = new List<Collider>();
            foreach (int axis in new[] { 1, 0, 2 })
            {
                float d = motion[axis];
                if (d == 0) continue;
                Vector3 min, max;
                Bounds(out min, out max);
                Vector3 smin = min, smax = max;
                if (d > 0) smax[axis] += d; else smin[axis] += d;
                foreach (Collider c in Physics.Solids(this))
                {
                    Vector3 cmin, cmax;
                    c.Bounds(out cmin, out cmax);
                    if (Physics.Overlap(min, max, cmin, cmax) || !Physics.Overlap(smin, smax, cmin, cmax)) continue;
                    d = d > 0 ? Math.Max(0, Math.Min(d, cmin[axis] - max[axis])) : Math.Min(0, Math.Max(d, cmax[axis] - min[axis]));
                    if (!hits.Contains(c)) hits.Add(c);
                    flags |= axis != 1 ? CollisionFlags.Sides : motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
                }
                Vector3 step = Vector3.zero;
                step[axis] = d;
                transform.position += step;
            }
            isGrounded = (flags & CollisionFlags.Below) != 0;
            foreach (Collider c in hits)
                Engine.SendMessage(gameObject, "OnControllerColliderHit", new object[] { new ControllerColliderHit { collider = c, controller = this, moveDirection = motion.normalized } }, false);
            return flags;
        }
    }

    public static class Physics
    {
        static readonly HashSet<KeyValuePair<Collider, Collider>> s_touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static List<Collider> All()
        {
            return Engine.All().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<Collider>()).Where(c => c.Live).ToList();
        }

        internal static IEnumerable<Collider> Solids(CharacterController mover)
        {
            return All().Where(c => !c.isTrigger && c != mover && c.transform.root != mover.transform.root);
        }

        internal static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
        {
            const float e = 1e-4f;
            for (int a = 0; a < 3; a++) if (amin[a] >= bmax[a] - e || amax[a] <= bmin[a] + e) return false;
            return true;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            float best = distance;
            foreach (Collider c in All())
            {
                Transform t = c.transform;
                Vector3 o = t.InverseTransformPoint(ray.origin);
                Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
                Vector3 min = c.LocalCenter - c.LocalSize / 2, max = c.LocalCenter + c.LocalSize / 2;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int a = 0; a < 3 && !miss; a++)
                {
                    if (Math.Abs(d[a]) < 1e-8f) { miss = o[a] < min[a] || o[a] > max[a]; continue; }
                    float t1 = (min[a] - o[a]) / d[a], t2 = (max[a] - o[a]) / d[a];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (miss || near > far || far < 0) continue;
                // An origin inside a box gives a hit at distance 0 on that box, whereas Unity's
                // Raycast does not detect colliders that contain its origin.
                float at = Math.Max(near, 0);
                if (at < best) { best = at; hit = new RaycastHit { collider = c, distance = at, point = ray.GetPoint(at) }; }
            }
            return hit.collider != null;
        }

        /// <summary>Trigger messages for pairs that start or stop overlapping, where one side is a trigger
        /// and one belongs to a character controller's object or its children.</summary>
        internal static void Simulate()
        {
            List<Collider> all = All();
            var roots = new HashSet<Transform>(all.OfType<CharacterController>().Select(c => c.transform.root));
            var movers = all.Where(c => roots.Contains(c.transform.root)).ToList();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider m in movers)
            {
                Vector3 amin, amax, bmin, bmax;
                m.Bounds(out amin, out amax);
                foreach (Collider o in all)
                {
                    if (o.transform.root == m.transform.root || !(m.isTrigger || o.isTrigger)) continue;
                    o.Bounds(out bmin, out bmax);
                    if (Overlap(amin, amax, bmin, bmax)) now.Add(new KeyValuePair<Collider, Collider>(m, o));
                }
            }
            foreach (var p in now.Where(p => !s_touching.Contains(p)).ToList()) Send(p, "OnTriggerEnter");
            foreach (var p in s_touching.Where(p => !now.Contains(p) && p.Key.Live && p.Value.Live).ToList()) Send(p, "OnTriggerExit");
            s_touching.Clear();
            s_touching.UnionWith(now.Where(p => p.Key.Live && p.Value.Live));
        }

        static void Send(KeyValuePair<Collider, Collider> p, string message)
        {
            if (p.Key.Live && p.Value.Live) Engine.SendMessage(p.Key.gameObject, message, new object[] { p.Value }, false);
            if (p.Key.Live && p.Value.Live) Engine.SendMessage(p.Value.gameObject, message, new object[] { p.Key }, false);
        }
    }
}
