// Stand-in for UnityEngine.Resolution (engine display resolution).
namespace UnityEngine
{
    /// <summary>
    /// A display size in pixels.
    /// </summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
