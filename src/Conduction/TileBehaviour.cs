/*
 * A road tile whose parent is tweened along local z toward -190. Entering its trigger asks for the
 * next tile. Leaving it reports the tile so the world can drop it, then hides the tile's parent.
 * On each enable it reactivates every trigger object under the parent, so pickups disabled on an
 * earlier pass return.
 */
using System;
using UnityEngine;

namespace Conduction
{
    public class TileBehaviour : TagColliderTriggerer
    {
        public Action OnNextTileThreshold;
        public Action<TileBehaviour> OnHideTile;

        public GameObject Pparent { get { return transform.parent.gameObject; } }
        /// <summary>
        /// Clamping between negative and positive infinity leaves any finite value unchanged.
        /// </summary>
        public float Pduration { get { return duration; } private set { duration = Mathf.Clamp(value, Mathf.NegativeInfinity, Mathf.Infinity); } }
        /// <summary>
        /// Negative for a positive duration, because the end position is -190.
        /// </summary>
        public float Pvelocity { get { return END_POSITION / Pduration; } }
        public static float PendPosition { get { return END_POSITION; } }
        public static float PmaxMinDurationDiff { get { return MIN_DURATION; } }
        public static float PmaxDuration { get { return MAX_DURATION; } }
        public static bool Ppause { get; set; }

        private const float END_POSITION = -190f;
        private const float MAX_DURATION = 20f, MIN_DURATION = 10f;

        private TagColliderTriggerer[] triggers;
        private float duration;

        private void OnEnable()
        {
            ActivateTriggers();
        }

        protected override void TriggerEnter(Collider other)
        {
            OnNextTileThreshold?.Invoke();
        }

        protected override void TriggerExit(Collider other)
        {
            // Reported before the parent is deactivated, which also disables this tile; OnEnable
            // runs again when the parent is activated.
            OnHideTile?.Invoke(this);
            Pparent.SetActive(false);
        }

        public void MoveToEndPosition(float moveDuration)
        {
            Pduration = moveDuration;
            // The running tween is cancelled first, so calling this every frame restarts from the
            // current position with the new duration instead of stacking tweens.
            LeanTween.cancel(Pparent);
            LeanTween.moveLocalZ(Pparent, END_POSITION, Pduration);
        }

        public void PauseSetActive(bool setActive)
        {
            if (setActive)
            {
                LeanTween.pause(Pparent);
            }

            else
            {
                LeanTween.resume(Pparent);
            }
        }

        private void ActivateTriggers()
        {
            if (triggers == null)
            {
                // Found once, inactive objects included, then cached. This tile is in the list
                // too, since it sits under the parent.
                triggers = Pparent.GetComponentsInChildren<TagColliderTriggerer>(true);
            }

            foreach (var trigger in triggers)
            {
                trigger.gameObject.SetActive(true);
            }
        }
    }
}
