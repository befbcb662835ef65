// Stand-in for UnityEngine.DeviceType (engine device kind).
namespace UnityEngine
{
    /// <summary>
    /// The kind of device the game runs on.
    /// </summary>
    public enum DeviceType
    {
        Handheld,
        Desktop,
    }
}
