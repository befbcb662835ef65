// Stand-in for UnityEngine.Sprite (engine 2D art asset).
namespace UnityEngine
{
    /// <summary>A sprite: its texture, rect and pivot; bounds in local units at 100 pixels per unit.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(50f, 50f);
        public float pixelsPerUnit { get; set; } = 100f;

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
