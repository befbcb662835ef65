// Stand-in for FMOD.Studio.EventInstance (FMOD Studio API): a handle to one playing event; state kept, no sound.
using System.Collections.Generic;

namespace FMOD.Studio
{
    /// <summary>
    /// Handle to an event instance. Copies share the same state, as FMOD handles do; a default
    /// handle is invalid and ignores calls.
    /// </summary>
    public struct EventInstance
    {
        private readonly State state;

        internal EventInstance(string path)
        {
            state = new State { Path = path };
        }

        /// <summary>Stand-in only: the event path this instance was created from.</summary>
        public string StandInPath => state?.Path;

        public void start()
        {
            if (state == null)
            {
                return;
            }
            state.Playing = true;
        }

        public void stop(STOP_MODE mode)
        {
            if (state != null)
            {
                state.Playing = false;
            }
        }

        public void setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (state != null)
            {
                state.Parameters[name] = value;
            }
        }

        public void getParameterByName(string name, out float value)
        {
            value = 0f;
            state?.Parameters.TryGetValue(name, out value);
        }

        public void getPlaybackState(out PLAYBACK_STATE playbackState)
        {
            playbackState = state != null && state.Playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
        }

        internal sealed class State
        {
            public string Path;
            public bool Playing;
            public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        }
    }
}
