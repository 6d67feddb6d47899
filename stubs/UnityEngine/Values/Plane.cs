// Stand-in for Unity's Plane: a plane value (normal and distance from the origin) with Raycast and point queries.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 mNormal;
        private float mDistance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            mNormal = inNormal.normalized;
            mDistance = -Vector3.Dot(mNormal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            mNormal = inNormal.normalized;
            mDistance = d;
        }

        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            mNormal = Vector3.Cross(b - a, c - a).normalized;
            mDistance = -Vector3.Dot(mNormal, a);
        }

        public Vector3 normal { get => mNormal; set => mNormal = value; }
        public float distance { get => mDistance; set => mDistance = value; }
        public Plane flipped => new Plane(-mNormal, -mDistance);

        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint) { this = new Plane(inNormal, inPoint); }
        public void Set3Points(Vector3 a, Vector3 b, Vector3 c) { this = new Plane(a, b, c); }
        public void Flip() { mNormal = -mNormal; mDistance = -mDistance; }
        public void Translate(Vector3 translation) { mDistance += Vector3.Dot(mNormal, translation); }

        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(mNormal, point) + mDistance;
        public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0f;
        public bool SameSide(Vector3 inPt0, Vector3 inPt1) => GetSide(inPt0) == GetSide(inPt1);
        public Vector3 ClosestPointOnPlane(Vector3 point) => point - mNormal * GetDistanceToPoint(point);

        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, mNormal);
            float toPlane = -Vector3.Dot(ray.origin, mNormal) - mDistance;
            // This stub treats a ray as parallel whenever its direction's dot product with the
            // normal is below 1e-6 in size. Unity tests that dot product with Mathf.Approximately
            // against zero, a far smaller threshold, so some near-parallel rays that hit in Unity
            // return false here.
            if (Math.Abs(along) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }

        public override string ToString() =>
            "(normal:" + mNormal + ", distance:" + mDistance.ToString("F1", CultureInfo.InvariantCulture) + ")";
    }
}
