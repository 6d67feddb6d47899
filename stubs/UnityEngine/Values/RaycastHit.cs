// Stand-in for Unity's RaycastHit: what a 3D ray cast hit (point, normal, distance, collider).
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector2 textureCoord { get; set; }
        public int triangleIndex { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Uses only the collider's transform; Unity returns the attached rigidbody's transform
        /// first when there is one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }
}
