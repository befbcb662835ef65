// Stand-in for FMOD.Studio.STOP_MODE and FMOD.Studio.PLAYBACK_STATE (FMOD Studio API enums).
namespace FMOD.Studio
{
    /// <summary>How an event stops.</summary>
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    /// <summary>Playback state reported by EventInstance.getPlaybackState.</summary>
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED,
    }
}
