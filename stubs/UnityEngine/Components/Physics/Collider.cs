// Stand-in for UnityEngine.Collider (engine 3D physics; no simulation).
namespace UnityEngine
{
    /// <summary>3D collider: keeps enabled/isTrigger; bounds are the transform position +/- scale/2.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>Size in local units; a plain collider is a unit cube.</summary>
        internal virtual Vector3 LocalSize => Vector3.one;

        internal virtual Vector3 LocalCenter => Vector3.zero;

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(LocalSize, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(LocalCenter), size);
            }
        }
    }
}
