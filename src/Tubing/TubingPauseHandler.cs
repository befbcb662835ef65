/*
 * Pause handler for the tubing canvas. It forwards hard pause and resume to the base handler and
 * ignores soft pause and resume.
 */
using UnityEngine;

namespace Tubing
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Canvas))]
    public class TubingPauseHandler : GeneralPauseHandler
    {
        /// <summary>
        /// True only while the time scale is exactly zero.
        /// </summary>
        public bool PisPaused => Time.timeScale == 0f;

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
