/*
 * Holds the taxi's speed, lane and distance state. Speed grows on each moving frame along an
 * inspector curve and is kept between 8.5 and 100. Traveled distance is computed from speed and a
 * moving timer rather than summed. Lane changes run through a tilt coroutine, one at a time; it
 * checks the three lanes, tweens the local x position and rocks the car. The box collider's depth
 * shrinks as speed rises.
 */
using System.Collections;
using UnityEngine;

namespace Conduction
{
    public class TaxiMovement : MonoBehaviour
    {
        /// <summary>
        /// Every write is clamped to 8.5..100, so lower values, such as the oil slowdown, stop at
        /// 8.5.
        /// </summary>
        public float Pspeed { get { return speed; } private set { speed = Mathf.Clamp(value, 8.5f, MAX_SPEED); } }
        /// <summary>
        /// 0 at speed 17 and 1 at 100; below 17 it is negative, e.g. 8.5 gives (8.5-17)/83 ≈ -0.10.
        /// </summary>
        public float PnormalizedMomentum { get { return (Pspeed - INITIAL_SPEED) / PmaxMinSpeedDiff; } }
        public float PmaxMinSpeedDiff { get { return MAX_SPEED - INITIAL_SPEED; } }
        public float PmaxSpeed { get { return MAX_SPEED; } }
        public float PminSpeed { get { return INITIAL_SPEED; } }
        /// <summary>
        /// A third of the original depth: the depth the collider reaches at momentum 1.
        /// </summary>
        public float PcolliderMinZ { get { return colliderOriginalSizeZ / 3f; } }
        /// <summary>
        /// Recomputed from the current speed, not accumulated, so any speed change rescales the
        /// whole distance. Example: speed 17 after 10 timer seconds gives (17+17)*10/20 = 17.
        /// </summary>
        public float PtraveledDistance { get { return (Pspeed + INITIAL_SPEED) * movingTimer / 20f; } }
        public bool PisStopped { get { return isStopped; } set { isStopped = value; } }
        public AnimationCurve PcurveCar { get { return curveCar; } }
        public bool PisTryingToGetOffTheRoad { get; private set; }

        [SerializeField] private AnimationCurve accelerationCurve;
        [SerializeField] private float accelerationMagnitude;
        [SerializeField] private float accelerationDuration;

        private const float INITIAL_SPEED = 17f;
        private const float MAX_SPEED = 100f;
        private const float HMOVE_INITIAL_DURATION = .3f, HMOVE_MIN_DURATION = .05f, HMOVE_DISPLACEMENT = 2.25f;
        private const float DODGE_ANGLE = 15f, DODGE_DURATION = .1f;

        [SerializeField] private AnimationCurve curveCar;

        /// <summary>
        /// Set by TaxiManager's boost coroutine; while true, movingTimer grows four times as fast.
        /// </summary>
        public bool isAccelerating = false;
        private bool isStopped;
        private float speed;
        private NHighWay highway;
        private float colliderOriginalSizeZ, movingTimer, accelerationTimer;
        private Coroutine tilting;
        private BoxCollider boxCollider;

        private void Awake()
        {
            boxCollider = GetComponent<BoxCollider>();
            colliderOriginalSizeZ = boxCollider.size.z;
            // Starts stopped; TaxiManager.FirstInputDetected clears this.
            PisStopped = true;
            isAccelerating = false;
            Pspeed = INITIAL_SPEED;
            highway = NHighWay.middle;
        }

        public void Accelerate()
        {
            // The curve is sampled by time since the first Accelerate call, scaled by
            // accelerationDuration. SetSpeed does not reset accelerationTimer, so later samples
            // fall past 1.
            Pspeed += Time.deltaTime * accelerationCurve.Evaluate(accelerationTimer / accelerationDuration) * accelerationMagnitude;
            accelerationTimer += Time.deltaTime;
            movingTimer += Time.deltaTime * (isAccelerating ? 4 : 1);

            AdjustColliderScaleBasedOnSpeed();
        }

        /// <summary>
        /// Moves the car. Returns if declares if the hero can't move left or right. (It's off the road)
        /// </summary>
        public bool HorizontalMove(float horizontalAxis, bool firstMoveMade)
        {
            // Input is dropped while a tilt is running, so each lane change finishes before the
            // next one starts.
            if (horizontalAxis != 0 && tilting == null)
            {
                if (firstMoveMade)
                {
                    tilting = StartCoroutine(TiltCoroutine(horizontalAxis));
                    // StartCoroutine runs TiltCoroutine up to its first yield at once, so
                    // ClampInRoad has already set the off-road flag when it is read here. A
                    // blocked move still starts the coroutine.
                    return PisTryingToGetOffTheRoad == false;
                }
                else
                    return true;
            }

            return false;
        }

        private void MoveAside(int? sence)
        {
            // A null sence means ClampInRoad blocked the move. Negative means left. The lanes sit
            // at local x -2.25, 0 and 2.25.
            if (sence != null)
            {
                float? finalEvalutedPosition = null;
                bool heroIsGonnaBeMovingOffTheRoad = (sence < 0);

                switch (highway)
                {
                    case NHighWay.left:
                        if (!heroIsGonnaBeMovingOffTheRoad)
                        {
                            finalEvalutedPosition = 0;
                            highway = NHighWay.middle;
                        }
                        break;

                    case NHighWay.middle:
                        if (!heroIsGonnaBeMovingOffTheRoad)
                        {
                            finalEvalutedPosition = HMOVE_DISPLACEMENT;
                            highway = NHighWay.right;
                        }
                        else
                        {
                            finalEvalutedPosition = -HMOVE_DISPLACEMENT;
                            highway = NHighWay.left;
                        }
                        break;

                    case NHighWay.right:
                        if (heroIsGonnaBeMovingOffTheRoad)
                        {
                            finalEvalutedPosition = 0;
                            highway = NHighWay.middle;
                        }
                        break;
                }

                // Faster taxis change lanes quicker: 0.3 s at speed 17 and 0.05 s at 100. Below 17
                // it takes slightly longer, about 0.326 s at 8.5.
                float duration = HMOVE_INITIAL_DURATION - .25f * PnormalizedMomentum;
                if (finalEvalutedPosition != null)
                    LeanTween.moveLocalX(gameObject, finalEvalutedPosition.Value, duration);
            }
        }

        private IEnumerator TiltCoroutine(float horizontalAxis)
        {
            // The lane is checked before anything moves. A blocked move leaves sence null, and
            // (sence ?? 0) then zeroes the rotation during the loop.
            int? sence = horizontalAxis < 0 ? -1 : 1;
            ClampInRoad(ref sence);
            MoveAside(sence);

            // Rotation is zeroed first, so finRotation comes out as -15 degrees about z.
            Vector3 iniRotation = transform.localEulerAngles = Vector3.zero;
            Vector3 finRotation = Vector3.forward * (gameObject.transform.localEulerAngles.z - DODGE_ANGLE);
            float t = Time.time;

            // Always tilt the same way
            while (Time.time <= t + DODGE_DURATION)
            {
                transform.localEulerAngles = iniRotation + (sence ?? 0) * (finRotation - iniRotation) * curveCar.Evaluate((Time.time - t) / DODGE_DURATION);
                yield return null;
            }
            transform.localEulerAngles = finRotation;

            iniRotation = transform.localEulerAngles;
            finRotation = Vector3.zero;

            while (Time.time <= t + DODGE_DURATION)
            {
                transform.localEulerAngles = iniRotation + (sence ?? 0) * (finRotation - iniRotation) * curveCar.Evaluate((Time.time - t) / DODGE_DURATION);
                yield return null;
            }
            transform.localEulerAngles = finRotation;

            // Clearing the handle lets HorizontalMove accept input again.
            tilting = null;
        }

        private void AdjustColliderScaleBasedOnSpeed()
        {
            // Depth falls linearly from full at speed 17 to a third at 100. Example: original
            // depth 3 at speed 58.5 (momentum 0.5) gives 3 - 2*0.5 = 2.
            boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y, colliderOriginalSizeZ - (colliderOriginalSizeZ - PcolliderMinZ) * PnormalizedMomentum);
        }

        public void SetSpeed(float? newSpeed = null)
        {
            // No argument means the start speed of 17. Zeroing movingTimer restarts
            // PtraveledDistance from 0.
            Pspeed = newSpeed == null ? INITIAL_SPEED : (float)newSpeed;
            movingTimer = 0;
        }

        private void ClampInRoad(ref int? sence)
        {
            // The flag is cleared on each call; the middle lane never blocks.
            PisTryingToGetOffTheRoad = false;

            switch (highway)
            {
                case NHighWay.left:
                    if (sence < 0)
                    {
                        sence = null;
                        PisTryingToGetOffTheRoad = true;
                    }
                    break;
                case NHighWay.right:
                    if (sence > 0)
                    {
                        sence = null;
                        PisTryingToGetOffTheRoad = true;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
