// Stand-in for UnityEngine.AudioSource (engine audio; no sound is made).
namespace UnityEngine
{
    /// <summary>
    /// Keeps its clip, pitch and volume. After Play it is playing until Stop or, when not looping,
    /// until the clip's length has passed (scaled by pitch) in game time.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private bool started;
        private float startTime;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!started)
                {
                    return false;
                }
                float length = clip != null ? clip.length : 0f;
                return loop || (Time.time - startTime) * Mathf.Abs(pitch) < length;
            }
        }

        public void Play()
        {
            started = true;
            startTime = Time.time;
        }

        public void Stop() => started = false;
    }
}
