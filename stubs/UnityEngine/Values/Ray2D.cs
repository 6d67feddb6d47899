// Stand-in for Unity's Ray2D: a 2D origin and a normalized direction, with GetPoint.
namespace UnityEngine
{
    public struct Ray2D
    {
        private Vector2 mOrigin;
        private Vector2 mDirection;

        public Ray2D(Vector2 origin, Vector2 direction) { mOrigin = origin; mDirection = direction.normalized; }

        public Vector2 origin { get => mOrigin; set => mOrigin = value; }
        public Vector2 direction { get => mDirection; set => mDirection = value.normalized; }

        public Vector2 GetPoint(float distance) => mOrigin + mDirection * distance;

        public override string ToString() => "Origin: " + mOrigin + ", Dir: " + mDirection;
    }
}
