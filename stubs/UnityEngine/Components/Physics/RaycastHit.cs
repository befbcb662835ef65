// Stand-in for UnityEngine.RaycastHit (engine 3D physics query result).
namespace UnityEngine
{
    /// <summary>What Physics.Raycast hit.</summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }
}
