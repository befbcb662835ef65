// Stand-in for UnityEngine.RuntimePlatform (engine platform ids).
namespace UnityEngine
{
    /// <summary>
    /// The platforms the game checks for.
    /// </summary>
    public enum RuntimePlatform
    {
        WindowsPlayer,
        WindowsEditor,
        OSXEditor,
        Android,
        IPhonePlayer,
    }
}
