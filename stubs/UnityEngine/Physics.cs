// Stand-in for the Unity engine: plain physics. Colliders are axis-aligned boxes taken from the
// position, the lossy scale and the collider's own fields; a sphere counts as its bounding box.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.GetComponent<Rigidbody>() != null)
                    {
                        return t.GetComponent<Rigidbody>();
                    }
                }
                return null;
            }
        }

        protected abstract Vector3 LocalCenter { get; }
        protected abstract Vector3 LocalHalfSize { get; }

        internal Vector3 Min
        {
            get { return WorldCenter - HalfSize; }
        }

        internal Vector3 Max
        {
            get { return WorldCenter + HalfSize; }
        }

        private Vector3 WorldCenter
        {
            get { return transform.position + Vector3.Scale(transform.lossyScale, LocalCenter); }
        }

        private Vector3 HalfSize
        {
            get
            {
                Vector3 h = Vector3.Scale(transform.lossyScale, LocalHalfSize);
                return new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
            }
        }

        internal bool Overlaps(Collider other)
        {
            Vector3 a0 = Min, a1 = Max, b0 = other.Min, b1 = other.Max;
            return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && a0.z < b1.z && b0.z < a1.z;
        }

        internal bool Contains(Vector3 p)
        {
            Vector3 a0 = Min, a1 = Max;
            return p.x >= a0.x && p.x <= a1.x && p.y >= a0.y && p.y <= a1.y && p.z >= a0.z && p.z <= a1.z;
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Vector3 a0 = Min, a1 = Max;
            return new Vector3(Math.Clamp(position.x, a0.x, a1.x), Math.Clamp(position.y, a0.y, a1.y), Math.Clamp(position.z, a0.z, a1.z));
        }

        /// <summary>
        /// Distance along the ray to the box (slab test), or -1 when it misses within maxDistance.
        /// </summary>
        internal float Cast(Ray ray, float maxDistance)
        {
            float near = 0, far = maxDistance;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            Vector3 min = Min, max = Max;
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return -1;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                {
                    return -1;
                }
            }
            return near;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        protected override Vector3 LocalCenter
        {
            get { return center; }
        }

        protected override Vector3 LocalHalfSize
        {
            get { return size / 2f; }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        protected override Vector3 LocalCenter
        {
            get { return center; }
        }

        protected override Vector3 LocalHalfSize
        {
            get { return Vector3.one * radius; }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        /// <summary>
        /// Every enabled collider the ray meets, nearest first; a collider that holds the ray's
        /// origin is skipped.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Engine.LiveColliders())
            {
                float distance = c.Contains(ray.origin) ? -1 : c.Cast(ray, maxDistance);
                if (distance >= 0)
                {
                    hits.Add(new RaycastHit { collider = c, distance = distance, point = ray.origin + ray.direction * distance });
                }
            }
            // The hits come back sorted by distance here; Unity's RaycastAll gives them in no set
            // order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
