/*
 * Leaves hard pause and resume to the base class and ignores soft pause and resume. PisPaused
 * reports paused whenever the global time scale is zero.
 */
using UnityEngine;

namespace Tubing
{
    public class FBPauseHandler : GeneralPauseHandler
    {
        public bool PisPaused => Time.timeScale == 0;
        protected void Awake()
        {
            base.Awake();
        }
        protected override void HandlePause(PauseReason reason)
        {
            base.HandlePause(reason);

        }
        protected override void HandleResume(PauseReason reason)
        {
            base.HandleResume(reason);

        }
        protected override void HandleSoftPause(PauseReason reason)
        {
        }
        protected override void HandleSoftResume(PauseReason reason)
        {
        }
    }
}
