// Stand-in for UnityEngine.SpriteMask (engine 2D sprite masking; nothing is masked).
namespace UnityEngine
{
    /// <summary>Sprite mask renderer (no state of its own is used).</summary>
    public class SpriteMask : Renderer
    {
    }
}
