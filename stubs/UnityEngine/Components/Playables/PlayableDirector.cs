// Stand-in for UnityEngine.Playables.PlayableDirector (engine timeline player; no tracks are evaluated).
namespace UnityEngine.Playables
{
    /// <summary>Keeps a playhead that advances with game time while playing.</summary>
    public class PlayableDirector : Behaviour
    {
        private double baseTime;
        private float playStart;
        private bool playing;

        public double time
        {
            get => playing ? baseTime + (Time.time - playStart) : baseTime;
            set
            {
                baseTime = value;
                playStart = Time.time;
            }
        }

        public void Play()
        {
            if (!playing)
            {
                playing = true;
                playStart = Time.time;
            }
        }

        public void Pause()
        {
            if (playing)
            {
                baseTime = time;
                playing = false;
            }
        }
    }
}
