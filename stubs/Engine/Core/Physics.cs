// Stand-in for UnityEngine's physics queries: Collider, BoxCollider, SphereCollider, Ray, RaycastHit, Collision and
// Physics.Raycast. A collider is an axis-aligned box or a sphere around its transform; nothing moves and no collisions
// are simulated (Collision is only the type OnCollisionEnter is written with).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Vector3 center;

        /// <summary>
        /// Rotation is ignored: the centre offset is only scaled and a box stays axis-aligned,
        /// where Unity turns both with the transform.
        /// </summary>
        internal Vector3 WorldCenter { get { return transform.position + Vector3.Scale(center, transform.lossyScale); } }
        internal virtual Vector3 HalfExtents { get { return Vector3.zero; } }

        internal virtual bool Hit(Ray ray, out float distance)
        {
            Vector3 min = WorldCenter - HalfExtents, max = WorldCenter + HalfExtents;
            float near = 0f, far = float.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? ray.origin.x : i == 1 ? ray.origin.y : ray.origin.z;
                float d = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z;
                float hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi)
                        return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                    return false;
            }
            distance = near;
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 HalfExtents { get { return Vector3.Scale(size, transform.lossyScale) / 2f; } }
    }

    public sealed class SphereCollider : Collider
    {
        public float radius = 0.5f;

        float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        internal override Vector3 HalfExtents { get { float r = WorldRadius; return new Vector3(r, r, r); } }

        internal override bool Hit(Ray ray, out float distance)
        {
            Vector3 m = ray.origin - WorldCenter;
            float b = Vector3.Dot(m, ray.direction), c = Vector3.Dot(m, m) - WorldRadius * WorldRadius;
            float disc = b * b - c;
            distance = 0f;
            if (c > 0f && b > 0f || disc < 0f)
                return false;
            distance = Math.Max(0f, -b - (float)Math.Sqrt(disc));
            return true;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only collider, point and transform exist here. Unity's RaycastHit also gives distance,
        /// normal and more.
        /// </summary>
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public sealed class Collision
    {
        public GameObject gameObject { get; }
    }

    /// <summary>
    /// The default mask of -1 takes every layer, where Unity's default leaves out Ignore Raycast. A
    /// ray whose origin is inside a collider hits it here at distance 0, which Unity does not
    /// report.
    /// </summary>
    public static class Physics
    {
        // The nearest enabled collider on an active object that the ray meets within the distance and the layer mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (Collider c in Runtime.FindObjects<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Hit(ray, out float d) && d <= best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * d };
                }
            return hitInfo.collider != null;
        }
    }
}
