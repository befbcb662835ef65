/*
 * Hider player that, when captured, remembers where it stood, teleports to the jail transform and
 * locks movement; a rescue returns it there and unlocks it.
 */
using UnityEngine;

namespace HideNSeek
{
    public class HSHider : HSPlayer, IHidingPlayer
    {
        public Vector3 CaptureSpot { get; set; }

        public void GetCaptured(Transform jail)
        {
            CaptureSpot = transform.position;
            transform.position = jail.position;
            isLocked = true;
        }

        public void GetRescued()
        {
            transform.position = CaptureSpot;
            isLocked = false;
        }
    }
}
