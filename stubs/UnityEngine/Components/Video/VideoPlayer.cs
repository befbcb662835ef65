// Stand-in for UnityEngine.Video.VideoPlayer (engine video; no frames are decoded).
namespace UnityEngine.Video
{
    /// <summary>
    /// Keeps its settings. After Play it is playing until Stop or, when not looping, until the
    /// clip's length has passed at playbackSpeed in real (unscaled) time.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        private bool started;
        private float startTime;

        public VideoClip clip { get; set; }
        public RenderTexture targetTexture { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool isLooping { get; set; }
        public bool skipOnDrop { get; set; } = true;
        public bool isPrepared { get; private set; }

        public bool isPlaying
        {
            get
            {
                if (!started)
                {
                    return false;
                }
                if (isLooping)
                {
                    return true;
                }
                double length = clip != null ? clip.length : 0d;
                if ((Time.unscaledTime - startTime) * playbackSpeed >= length)
                {
                    started = false;
                }
                return started;
            }
        }

        public void Prepare() => isPrepared = true;

        public void Play()
        {
            isPrepared = true;
            started = true;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            started = false;
            isPrepared = false;
        }
    }
}
