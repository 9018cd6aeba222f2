// Stand-in for the Unity engine: plain physics over box colliders, with triggers and ray casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    /// <summary>A box: a centre and size in the object's local space, scaled by its lossyScale.</summary>
    public class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal (Vector3 min, Vector3 max) Box()
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            var half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
            return (c - half, c + half);
        }
    }

    /// <summary>Mass 1, no gravity and no collision response.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;

        public Vector3 position => transform.position;

        /// <summary>
        /// Moves the transform at once; in Unity the body reaches the position during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;

        /// <summary>
        /// Adds the force straight to the velocity and ignores the position and the mode, so there
        /// is no torque and no division by mass or time step, unlike Unity.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => velocity += force;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform => rigidbody ? rigidbody.transform : collider.transform;
    }

    public struct LayerMask
    {
        private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        private static readonly Dictionary<string, int> named = new Dictionary<string, int>();
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>The host names its layers, as the project's settings would.</summary>
        public static void NameLayer(int layer, string name) => named[name] = layer;

        public static int GetMask(params string[] names)
        {
            int mask = 0;
            foreach (string n in names)
            {
                int layer = named.TryGetValue(n, out int l) ? l : Array.IndexOf(layerNames, n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        private static Collider[] Colliders(int layerMask) =>
            Engine.Live().Where(g => (layerMask & (1 << g.layer)) != 0)
                  .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToArray();

        /// <summary>Moves bodies by their velocity, then sends OnTriggerEnter for each new overlap.</summary>
        internal static void Step()
        {
            foreach (Rigidbody body in Engine.Live().SelectMany(g => g.components.OfType<Rigidbody>()).Where(b => !b.isKinematic))
                body.transform.position += body.velocity * Time.deltaTime;

            var boxes = Colliders(~0).Select(c => (c, box: c.Box())).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < boxes.Length; i++)
            for (int j = i + 1; j < boxes.Length; j++)
            {
                var (a, x) = boxes[i];
                var (b, y) = boxes[j];
                if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(x, y)) now.Add((a, b));
            }
            // Only OnTriggerEnter is sent; OnTriggerStay and OnTriggerExit never are, unlike
            // Unity.
            foreach ((Collider a, Collider b) in now.Where(p => !touching.Contains(p)).ToArray())
            {
                Enter(a, b);
                Enter(b, a);
            }
            touching = now;
        }

        private static void Enter(Collider self, Collider other)
        {
            if (!self || !other) return;
            foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                Engine.Send(b, "OnTriggerEnter", other);
        }

        private static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y &&
            a.min.z <= b.max.z && b.min.z <= a.max.z;

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                var (min, max) = c.Box();
                // Near starts at 0, so a ray that starts inside a box hits it at distance 0;
                // Unity's ray casts do not detect colliders the ray starts inside.
                float near = 0, far = maxDistance;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis);
                    float lo = Axis(min, axis), hi = Axis(max, axis);
                    if (Math.Abs(d) < 1e-8f)
                    {
                        if (o < lo || o > hi) near = float.PositiveInfinity;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) hits.Add(new RaycastHit { collider = c, distance = near, point = ray.origin + ray.direction * near });
            }
            // Sorted nearest first here; Unity gives RaycastAll hits in no set order.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(c =>
            {
                var (min, max) = c.Box();
                var closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y),
                                          Mathf.Clamp(position.z, min.z, max.z));
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
