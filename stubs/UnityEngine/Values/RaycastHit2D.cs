// Stand-in for Unity's RaycastHit2D: what a 2D ray cast hit (point, normal, distance, fraction, transform).
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform { get; set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.transform != null;
    }
}
