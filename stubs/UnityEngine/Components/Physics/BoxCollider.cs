// Stand-in for UnityEngine.BoxCollider (engine 3D physics).
namespace UnityEngine
{
    /// <summary>Box collider keeping its center and size.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalSize => size;

        internal override Vector3 LocalCenter => center;
    }
}
