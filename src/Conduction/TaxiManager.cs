/*
 * Drives the player taxi on each unpaused frame. It reads a lane change from keys on Windows or
 * from a touch swipe elsewhere, moves the taxi forward while it runs, toggles vibration and
 * exhaust effects, and honks at random intervals. Coin, obstacle, oil and boost triggers call its
 * Trigger methods. It reports crashes, distance, coins and losing through public Action fields
 * that the game manager subscribes to. Movement, effects and life live on three required sibling
 * components, which it wires together in Awake.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Conduction
{
    [RequireComponent(typeof(TaxiLife))]
    [RequireComponent(typeof(TaxiEffects))]
    [RequireComponent(typeof(TaxiMovement))]
    public class TaxiManager : MonoBehaviour, IFirstInputDetector
    {
        /// <summary>
        /// Receives the traveled distance, truncated to int, at the moment of an obstacle or oil
        /// hit.
        /// </summary>
        public System.Action<int> OnCrash;
        public System.Action<float> OnTraveling;
        public System.Action OnOilCrash = null;
        public System.Action OnGettingCoin = null;
        public System.Action OnLosing = null;

        public TaxiMovement Pmovement { get { return movement; } }
        /// <summary>
        /// Unscaled time of the last honk; the next one is due timeToPlayClaxon seconds later. Both
        /// start at 0, so the first unpaused frame honks.
        /// </summary>
        public float PunscaledTime { get; set; }

        private const float SWIPE_THRESHOLD = 100f;
        private const int FOV_ACCELERATIONS_UNTIL_MAX_SPEED = 3;
        private const float VALID_OVERLAPPING_PERCENTAGE = .70f; // the hero cannot get to overlap the boxcollider by this percentage to the front
        private const float MIN_TIME_BETWEEN_CLAXONS = 8f, MAX_TIME_BETWEEN_CLAXONS = 16f;

        private bool movementEffectsAreActive = false;
        private bool firstMoveMade = false;
        private float accelerationTimer = 0f;
        private float timeToPlayClaxon = 0f;
        private TheUIManager theUIManager;

        private Vector2 PstartTouchPosition { get; set; }
        private Vector2 PendTouchPosition { get; set; }
        private Coroutine Pvibrating { get; set; }
        private float PspeedBeforeCrashOil { get; set; }

        public static TaxiManager instance = null;

        private TaxiLife life;
        private TaxiEffects effects;
        private TaxiMovement movement;

        private void Awake()
        {
            instance = this;
            life = GetComponent<TaxiLife>();
            effects = GetComponent<TaxiEffects>();
            movement = GetComponent<TaxiMovement>();
            effects.SetUp();
            timeToPlayClaxon = 0f;
            accelerationTimer = 0f;
            movementEffectsAreActive = false;
            firstMoveMade = false;
            SubscribeEvents();
            MovementEffectsSetActive(false);
            theUIManager = FindObjectOfType<TheUIManager>();
        }

        private void Update()
        {
            // Nothing below runs while the time scale is 0. Because the horn uses unscaled time, a
            // honk that fell due during a long pause plays on the first frame after resuming.
            if (TaxiDriverGameManager.instance._GameIsPaused == false)
            {
                float mouseSlide = 0f;

                // GetKeyDown fires once per press, so holding a key changes lane only once; A or
                // Left gives -1, D or Right gives +1.
                if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    mouseSlide = -1f;
                }

                else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
                {
                    mouseSlide = 1f;
                }

                // On Windows only the keys count, elsewhere only the swipe. The result is true
                // when a lane change stays on the road, or when any input comes before the first
                // move is accepted.
                var isTryingToOffRoad = DetectUserInput(TaxiDriverGameManager.instance._IsRunningInWindows ? mouseSlide : DetectTouchInput());

                // On the frame a lane change starts, the taxi does not advance and its vibration
                // and smoke switch off; MoveForward switches them back on the next frame.
                if (movement.PisStopped == true || isTryingToOffRoad == true)
                {
                    MovementEffectsSetActive(false);
                }

                else if (movement.PisStopped == false)
                {
                    MoveForward();
                }

                if (Time.unscaledTime >= PunscaledTime + timeToPlayClaxon)
                {
                    TriggerClaxon();
                }
            }
        }

        private void SubscribeEvents()
        {
            life.OnObjectCrash += effects.PlayObstacleCrashEffect;
            life.OnDying += Die;
            // After a stun ends with hits still left, the game goes through the UI pause and
            // resume flow; the resume callback resets speed to the start value and restarts motion
            // and engine sound.
            effects.OnStoppingStun += delegate
            {
                if (life.PhitsToDie > 0)
                {
                    var uiManager = (FindObjectOfType<PauseableMinigameUIManager>() as TaxiDriverUIManager);
                    uiManager.OnPause();
                    effects.EngineSFXSetActive(false);
                    uiManager.OnResume(delegate
                    {
                        movement.SetSpeed();
                        movement.PisStopped = false;
                        effects.EngineSFXSetActive(true);
                    });
                }
                // When the FOV effect restarts after an oil hit, speed returns to the value
                // TriggerOil saved before the slowdown.
                effects.OnFOVRestarted += delegate (bool isOiled)
                {
                    if (isOiled)
                        movement.SetSpeed(PspeedBeforeCrashOil);
                };
            };
        }

        private bool DetectUserInput(float horizontalAxis)
        {
            bool wouldMoveOffRoad = false;

            // Once no hits are left, input is ignored and false is returned.
            if (life.PhitsToDie > 0)
            {
                wouldMoveOffRoad = movement.HorizontalMove(horizontalAxis, firstMoveMade);

                // For an accepted move it plays the side-move sound, stops vibration and hands
                // this taxi, as the IFirstInputDetector, to the UI's first-move check.
                if (wouldMoveOffRoad)
                {
                    effects.PlayAudioByName("HorizontalMove");
                    effects.PlayAudioByName("HorizontalMove");
                    VibrationEffectSetActive(false);

                    PauseableMinigameUIManager.OnVerifyingFirstMove?.Invoke(this);
                }
            }

            return wouldMoveOffRoad;
        }

        /// <summary>
        /// Engine sound and motion start at once, but lane moves are accepted only after 0.5
        /// seconds of scaled time; until then HorizontalMove returns true without moving.
        /// </summary>
        public void FirstInputDetected()
        {
            effects.EngineSFXSetActive(true);
            movement.PisStopped = false;

            // Invoked by name, so the string must match the method name below.
            Invoke("InputCaptationDelay", 0.5f);
        }

        private void InputCaptationDelay()
        {
            firstMoveMade = true;
        }

        private void MoveForward()
        {
            // Speed is updated before the distance is read, so listeners get this frame's value.
            movement.Accelerate();
            MovementEffectsSetActive(true);
            OnTraveling?.Invoke(movement.PtraveledDistance);
        }

        public void TriggerCoin()
        {
            OnGettingCoin?.Invoke();
            effects.PlayCoinEffect();
        }

        public void TriggerObstacle(Collider other)
        {
            // Stopping first keeps Update from advancing the taxi during the stun. StopFOV then
            // reports the crash distance before anything resets speed.
            movement.PisStopped = true;
            StopFOV();

            StartCoroutine(effects.StunEffectCoroutine());

            effects.PlayObstacleCrashEffect();
            effects.PlayFOVEffectByName("Obstacle", movement.PnormalizedMomentum);
            effects.StopAllLeanTweens();

            // Hands the obstacle collider to the life component, which decides whether the taxi
            // dies.
            life.GetHurt(other);

            // Pushes the taxi away from the obstacle by 70% of the obstacle renderer's half-size
            // on x and z, and sets y to 0. Example: taxi at (0,0,0), obstacle at (0,0,5), extents
            // z 2, so the taxi moves to z -1.4.
            var heroPos = transform.position;
            var obstaclePos = other.transform.position;
            var directionFromObstacle = new Vector3(obstaclePos.x - heroPos.x, obstaclePos.y - heroPos.y, obstaclePos.z - heroPos.z).normalized;

            var heroSize = other.GetComponentInChildren<Renderer>().bounds.extents * VALID_OVERLAPPING_PERCENTAGE;
            var validPos = new Vector3(heroPos.x - directionFromObstacle.x * heroSize.x, 0, heroPos.z - directionFromObstacle.z * heroSize.z);
            transform.position = validPos;
        }

        public void TriggerOil()
        {
            // OnOilCrash fires first, then StopFOV raises OnCrash as well, so one oil hit raises
            // both events.
            OnOilCrash?.Invoke();
            PspeedBeforeCrashOil = movement.Pspeed;
            StopFOV();
            effects.PlayFOVEffectByName("Oil");
            effects.PlayOilEffect((TaxiDriverGameManager.instance._UiManager as TaxiDriverUIManager).gameObject);
            // Half the start speed is 8.5, which is exactly the lower clamp in
            // TaxiMovement.Pspeed. SetSpeed also zeroes the distance timer.
            movement.SetSpeed(movement.PminSpeed / 2f);
        }

        public void TriggerAcceleration()
        {
            StartCoroutine(AccelerationCoroutine());
        }
        /// <summary>
        /// The boost lasts 1.2 seconds of scaled time, during which the distance timer runs four
        /// times as fast. When boosts overlap, the flag is cleared as soon as the first one
        /// finishes.
        /// </summary>
        private IEnumerator AccelerationCoroutine()
        {
            effects.PlayFOVEffectByName("Accelerate");
            movement.isAccelerating = true;
            yield return new WaitForSeconds(1.2f);
            movement.isAccelerating = false;
        }

        /// <summary>
        /// The running coroutine is kept in Pvibrating so it can be stopped; stopping when none
        /// runs does nothing.
        /// </summary>
        private void VibrationEffectSetActive(bool setActive)
        {
            if (setActive == true)
            {
                Pvibrating = StartCoroutine(effects.VibrationAnimationCoroutine(life, movement.PcurveCar));
                
            }

            else
            {
                if (Pvibrating != null)
                {
                    StopCoroutine(Pvibrating);
                    Pvibrating = null;
                }
            }
        }

        /// <summary>
        /// Called every frame, so effects are toggled only when the state actually changes, guarded
        /// by movementEffectsAreActive.
        /// </summary>
        private void MovementEffectsSetActive(bool setActive)
        {
            if (setActive == true)
            {
                if (movementEffectsAreActive == false)
                {
                    VibrationEffectSetActive(true);
                    effects.EscapeSmokeSetActive(true);
                    movementEffectsAreActive = true;
                }
            }

            else
            {
                if (movementEffectsAreActive == true)
                {
                    VibrationEffectSetActive(false);
                    effects.EscapeSmokeSetActive(false);
                    movementEffectsAreActive = false;
                }
            }
        }

        private void Die()
        {
            // OnLosing runs first, which is the game manager's FinishGame, and only then is the
            // taxi marked dead and stopped.
            OnLosing?.Invoke();
            effects.isDead = true;
            movement.PisStopped = true;
            MovementEffectsSetActive(false);
        }

        private void StopFOV()
        {
            OnCrash?.Invoke((int)movement.PtraveledDistance);

            // Cancels every pending Invoke on the movement component before clearing the FOV
            // effects.
            movement.CancelInvoke();
            effects.StopAllFOVEffects();
        }

        private void TriggerClaxon()
        {
            effects.PlayAudioByName("Claxon");
            PunscaledTime = Time.unscaledTime;
            // The next honk is due 8 to 16 seconds of real time later.
            timeToPlayClaxon = UnityEngine.Random.Range(MIN_TIME_BETWEEN_CLAXONS, MAX_TIME_BETWEEN_CLAXONS);
        }

        /// <summary>
        /// Only the first touch is read. A swipe counts when the finger lifts at least 100 pixels
        /// to either side of where it went down, and the signed pixel offset is returned; for
        /// example 40 to 180 gives 140, a move right. Shorter swipes, and frames without an ending
        /// touch, give 0.
        /// </summary>
        private float DetectTouchInput()
        {
            float mouseSlide = 0f;

            if (Input.touchCount > 0)
            {
                var touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Began)
                {
                    PstartTouchPosition = touch.position;
                }

                else if (touch.phase == TouchPhase.Ended)
                {
                    PendTouchPosition = touch.position;
                    if (Mathf.Abs(PendTouchPosition.x - PstartTouchPosition.x) >= SWIPE_THRESHOLD)
                        mouseSlide = PendTouchPosition.x - PstartTouchPosition.x;
                }
            }

            return mouseSlide;
        }
    }
}
