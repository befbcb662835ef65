// Stand-in for UnityEngine.Collider2D and its shapes (engine 2D physics; no simulation).
namespace UnityEngine
{
    /// <summary>2D collider: keeps enabled/isTrigger/offset; bounds are the transform position +/- size*scale/2.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        internal virtual Vector2 LocalSize => Vector2.one;

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 size = LocalSize;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }

        /// <summary>The point of the bounds nearest to the position (the position itself when inside).</summary>
        public Vector2 ClosestPoint(Vector2 position)
        {
            Bounds b = bounds;
            return new Vector2(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y));
        }
    }

    /// <summary>2D box collider keeping its size.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 LocalSize => size;
    }

    /// <summary>2D capsule collider keeping its size.</summary>
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 LocalSize => size;
    }
}
