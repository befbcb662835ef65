// Stand-in for UnityEngine.ScreenOrientation (engine screen orientation).
namespace UnityEngine
{
    /// <summary>
    /// The orientations the game asks for.
    /// </summary>
    public enum ScreenOrientation
    {
        Portrait,
        LandscapeLeft,
    }
}
