// Stand-in for UnityEngine.AudioClip (engine audio asset).
namespace UnityEngine
{
    /// <summary>Audio clip asset with a settable length (1 second by default).</summary>
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }
}
