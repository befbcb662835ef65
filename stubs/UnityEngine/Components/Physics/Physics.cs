// Stand-in for UnityEngine.Physics (engine 3D physics queries).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plain geometry queries over the enabled colliders of active objects, each taken as its
    /// axis-aligned bounds.
    /// </summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>
        /// Trigger colliders are always hit, with no QueryTriggerInteraction argument; Unity's
        /// default follows Physics.queriesHitTriggers.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            Vector3 dir = ray.direction.normalized;
            foreach (Collider c in Active(layerMask))
            {
                if (IntersectRay(c.bounds, ray.origin, dir, out float t) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = ray.origin + dir * t };
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Active(layerMask))
            {
                Bounds b = c.bounds;
                // The sphere is tested against box bounds, so shapes smaller than their bounds can
                // overlap here where Unity's shape test would not.
                Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
                if ((closest - position).sqrMagnitude <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        private const int AllLayers = -1;

        private static IEnumerable<Collider> Active(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    yield return c;
                }
            }
        }

        private static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        /// <summary>Slab test of a ray against a box; t is the entry distance. As in the engine, a ray
        /// starting inside the box does not hit it.</summary>
        private static bool IntersectRay(Bounds b, Vector3 origin, Vector3 dir, out float t)
        {
            float tMin = 0f;
            float tMax = float.PositiveInfinity;
            Vector3 min = b.min;
            Vector3 max = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(Axis(dir, i)) < 1e-8f)
                {
                    if (Axis(origin, i) < Axis(min, i) || Axis(origin, i) > Axis(max, i))
                    {
                        t = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (Axis(min, i) - Axis(origin, i)) / Axis(dir, i);
                float t2 = (Axis(max, i) - Axis(origin, i)) / Axis(dir, i);
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax)
                {
                    t = 0f;
                    return false;
                }
            }
            t = tMin;
            return tMin > 0f || Vector3.Max(min, Vector3.Min(max, origin)) != origin;
        }
    }
}
