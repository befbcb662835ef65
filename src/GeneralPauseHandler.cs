/*
 * Reacts to pause manager events by stopping or restoring game time. For pauses and resumes
 * requested by the user, it also sets a Pause parameter on a set of music events and changes two
 * audio bus volumes. It gets its subscription to the manager from PauseGameHandler's Awake. Resume
 * mirrors pause: each parameter goes back to 0 and each bus back to 1, so an event or bus added to
 * one list also belongs in the other.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GeneralPauseHandler : PauseGameHandler
{
    protected override void HandlePause(PauseReason reason)
    {
        // Stops time for every pause reason. The music and bus changes below only happen for pauses
        // by the user.
        Time.timeScale = 0;

        if (reason == PauseReason.PausedByUser)
        {
            FModHandler.SetEventParam("event:/MUSICAS/MusicaMundo", "Pause", 1);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaTaxy", "Pause", 1);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaUrbanK", "Pause", 1);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaTowerBox", "Pause", 1);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaEncuentroDev", "Pause", 1);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaFlappy", "Pause", 1);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaSewers", "Pause", 1);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Pause", 1);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaHideNSeek", "Pause", 1);

            // While the user has paused, city object sounds drop to 30% volume and music to 50%;
            // HandleResume sets both back to full.
            FModHandler.SetBusVolume("bus:/ObjetosCiudad", 0.3f);
            FModHandler.SetBusVolume("bus:/MUSIC", 0.5f);
        }
    }

    protected override void HandleResume(PauseReason reason)
    {
        // Restores normal time for every resume reason, matching HandlePause, which stops time for
        // every reason.
        Time.timeScale = 1;

        if (reason == PauseReason.PausedByUser)
        {
            FModHandler.SetEventParam("event:/MUSICAS/MusicaMundo", "Pause", 0);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaTaxy", "Pause", 0);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaUrbanK", "Pause", 0);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaTowerBox", "Pause", 0);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaEncuentroDev", "Pause", 0);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaFlappy", "Pause", 0);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaSewers", "Pause", 0);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Pause", 0);
            FModHandler.SetEventParam("event:/MUSICAS/MusicaHideNSeek", "Pause", 0);

            FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1f);
            FModHandler.SetBusVolume("bus:/MUSIC", 1f);
        }
    }

    /// <summary>
    /// Soft pauses and soft resumes change neither time nor audio in this handler.
    /// </summary>
    protected override void HandleSoftPause(PauseReason reason)
    {

    }

    protected override void HandleSoftResume(PauseReason reason)
    {

    }
}
