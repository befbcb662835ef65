// Stand-in for UnityEngine.SystemInfo (engine device info).
namespace UnityEngine
{
    /// <summary>
    /// Device facts, following Application.platform: a phone platform is a handheld with a gyroscope,
    /// the others a desktop without one.
    /// </summary>
    public static class SystemInfo
    {
        public static DeviceType deviceType => Application.isMobilePlatform ? DeviceType.Handheld : DeviceType.Desktop;

        public static bool supportsGyroscope => Application.isMobilePlatform;
    }
}
