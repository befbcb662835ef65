// Stand-in for FMOD.Studio.Bus (FMOD Studio API): a mixer bus whose mute, pause and volume are kept per path.
namespace FMOD.Studio
{
    /// <summary>Handle to a mixer bus; every handle for the same path shares one state.</summary>
    public struct Bus
    {
        private readonly State state;

        internal Bus(State state)
        {
            this.state = state;
        }

        public void setMute(bool mute) => state.Mute = mute;

        public void getMute(out bool mute) => mute = state.Mute;

        public void setPaused(bool paused) => state.Paused = paused;

        public void getPaused(out bool paused) => paused = state.Paused;

        public void setVolume(float volume) => state.Volume = volume;

        public void getVolume(out float volume) => volume = state.Volume;

        /// <summary>Stops every created instance routed to this bus (see RuntimeManager.StandInRoute).</summary>
        public void stopAllEvents(STOP_MODE mode) => FMODUnity.RuntimeManager.StopRouted(state.Path);

        internal sealed class State
        {
            public readonly string Path;
            public bool Mute;
            public bool Paused;
            public float Volume = 1f;

            public State(string path)
            {
                Path = path;
            }
        }
    }
}
