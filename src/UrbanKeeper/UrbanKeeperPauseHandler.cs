/*
 * Switches off the shared movement flag during a full pause and restores it on resume only if this
 * handler switched it off; soft pauses do nothing.
 */
using Attributes;
using TMPro;
using UnityEngine;

namespace UrbanKeeper
{
    public class UrbanKeeperPauseHandler : GeneralPauseHandler
    {
        /// <summary>
        /// Marks that this handler cleared Pmove, so resume does not enable movement that was
        /// already off before the pause.
        /// </summary>
        bool apply;
        protected override void HandlePause(PauseReason reason)
        {
            base.HandlePause(reason);
            if (Manager.instance.Pmove)
            {
                apply = true;
                Manager.instance.Pmove = false;
            }
        }

        protected override void HandleResume(PauseReason reason)
        {
            base.HandleResume(reason);
            if (apply == true)
            {
                apply = false;
                Manager.instance.Pmove = true;
            }
        }

        protected override void HandleSoftPause(PauseReason reason)
        {
        }

        protected override void HandleSoftResume(PauseReason reason)
        {
        }
    }
}
