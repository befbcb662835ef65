// Stand-in for UnityEngine.Video.VideoClip (engine video asset).
namespace UnityEngine.Video
{
    /// <summary>Video clip asset with a settable length in seconds (1 second by default).</summary>
    public class VideoClip : Object
    {
        public double length { get; set; } = 1d;
    }
}
