// Stand-in for UnityEngine.Gyroscope (engine device gyroscope).
namespace UnityEngine
{
    /// <summary>
    /// The device gyroscope: keeps its enabled flag; the attitude is whatever the host sets (identity
    /// at first).
    /// </summary>
    public class Gyroscope
    {
        public bool enabled { get; set; }

        public Quaternion attitude { get; set; } = Quaternion.identity;
    }
}
