// Stand-in for UnityEngine.SpriteRenderer (engine 2D rendering component).
namespace UnityEngine
{
    /// <summary>Keeps its sprite and tint; bounds are the sprite's bounds placed by the transform.</summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = sprite.bounds;
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }
    }
}
