/*
 * Pause handling for the taxi minigame: on top of the base behavior, pausing stops the engine loop
 * and after-crash sounds, and resuming restarts only the engine loop. Soft pause and soft resume
 * do nothing.
 */
using FMODUnity;
using UnityEngine;

namespace Conduction
{
    public class TaxiDriverPauseHandler : GeneralPauseHandler
    {
        /// <summary>
        /// Read straight from Time.timeScale, so any code that sets the time scale to 0 makes the
        /// game count as paused.
        /// </summary>
        public bool PisPaused { get { return Time.timeScale == 0; } }

        protected void Awake()
        {
            base.Awake();
        }

        protected override void HandlePause(PauseReason reason)
        {
            base.HandlePause(reason);

            FModHandler.Stop("event:/MiniGameTaxy/AutoLoop");
            FModHandler.Stop("event:/MiniGameTaxy/AfterCrash");
        }

        protected override void HandleResume(PauseReason reason)
        {
            base.HandleResume(reason);

            FModHandler.Play("event:/MiniGameTaxy/AutoLoop");
        }

        protected override void HandleSoftPause(PauseReason reason)
        {
        }

        protected override void HandleSoftResume(PauseReason reason)
        {
        }
    }
}
