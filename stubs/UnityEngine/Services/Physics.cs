// Stand-in for Unity's Collider and BoxCollider: enabled/trigger state, world bounds and a real ray-box test.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// This gives a zero-size box at the transform position for every collider type, even a
        /// disabled one, whereas Unity gives an empty box for a disabled collider.
        /// </summary>
        public virtual Bounds bounds => transform != null ? new Bounds(transform.position, Vector3.zero) : default;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
            return Hit(ray, maxDistance, ref hitInfo);
        }

        /// <summary>
        /// A collider type without its own Hit never reports a hit here, while Unity tests every
        /// collider against its shape.
        /// </summary>
        protected virtual bool Hit(Ray ray, float maxDistance, ref RaycastHit hitInfo) => false;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// These bounds are computed even when the collider is disabled or its object inactive,
        /// where Unity gives an empty box.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (t == null) return new Bounds(center, size);
                Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
                Bounds world = new Bounds(t.TransformPoint(lo), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
                return world;
            }
        }

        protected override bool Hit(Ray ray, float maxDistance, ref RaycastHit hitInfo)
        {
            Transform t = transform;
            Vector3 origin = t.InverseTransformPoint(ray.origin);
            Vector3 dir = t.InverseTransformPoint(ray.origin + ray.direction) - origin;
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > near) { near = t1; axis = i; sign = s; }
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            if (near < 0f || axis < 0 || near > maxDistance) return false;
            float distance = near;
            Vector3 n = Vector3.zero;
            n[axis] = sign;
            hitInfo.point = ray.GetPoint(distance);
            hitInfo.distance = distance;
            hitInfo.normal = (t.rotation * n).normalized;
            hitInfo.collider = this;
            return true;
        }
    }
}
