/*
 * Moves a three-lane runner: each frame it reads a touch swipe on Android or A/D and arrow keys on
 * Windows, slides the character toward x = −xValue, 0 or xValue, and after the first swipe drives
 * it forward through a CharacterController while FixedUpdate raises forward and lane-change speed.
 * A damage event from CharacterLife stops every coroutine, zeroes speed, blinks the first child
 * and disables the box collider for a while. Setting Pspeed to exactly half the initial speed
 * starts a shorter slowdown instead. A looping vibration tilt is paused by the lane-change tilt
 * and by the blink, and each of them restarts it when done.
 */
using System;
using System.Collections;
using Attributes;
using Cinemachine;
using UnityEngine;

namespace Conduction
{
    public class Character : MonoBehaviour
    {
        /// <summary>
        /// Minimum horizontal finger travel, in screen pixels, for a touch to count as a swipe.
        /// </summary>
        private const float SWIPE_THRESHOLD = 100.0f;
        /// <summary>
        /// Upper clamp for Pspeed; with the initial speed of 20 it also makes PminMaxSpeedDiff 35.
        /// </summary>
        private const float MAX_SPEED = 55.0f;
        /// <summary>
        /// Upper clamp for speedDodge, the lane-change smoothing rate.
        /// </summary>
        private const float MAX_SPEED_DODGE = 35.0f;
        private const float VIBRATION_INITIAL_WIDTH = 0.8f;
        private const float VIBRATION_DAMAGED_WIDTH = 2.5f;
        /// <summary>
        /// Seconds per swing of the idle vibration; the direction flips each time it elapses.
        /// </summary>
        private const float VIBRATION_FRECUENCE = 0.05f;
        /// <summary>
        /// Length of the slowdown started by StopCharacter, waited in unscaled time.
        /// </summary>
        private const float UNACTIVE_CHARACTER_DURATION = 0.5f;

        [Title("Horizontal move")]
        [SerializeField]
        private float xValue;

        [SerializeField]
        private float initialSpeedDodge;
        /// <summary>
        /// Current lane-change rate, reset from initialSpeedDodge and raised in FixedUpdate up to
        /// MAX_SPEED_DODGE.
        /// </summary>
        private float speedDodge;

        /// <summary>
        /// One-shot swipe flags; MovementCharacter clears whichever one it handles in the same
        /// frame.
        /// </summary>
        private bool swipeLeft;
        private bool swipeRigth;

        /// <summary>
        /// Target x of the current lane.
        /// </summary>
        private float newXPos;

        /// <summary>
        /// Smoothed x that eases toward newXPos each frame.
        /// </summary>
        private float x;

        /// <summary>
        /// Collider depth captured at setup, the upper bound of the speed-based shrink.
        /// </summary>
        private float colliderOriginalSizeZ;

        /// <summary>
        /// speed and initialSpeed below are static, so every Character shares them; SetUpCharacter
        /// sets both to 20.
        /// </summary>
        [Title("Forward move")]

        public static float speed;
        public static float initialSpeed;

        private int counterExited;
        public int CounterExited
        {
            get { return counterExited; }
            set { counterExited = value; }
        }

        /// <summary>
        /// Local z at setup, from which PdistanceTraveled is measured; Awake records it before
        /// Start places the object at (0, 0, 1).
        /// </summary>
        private float initialPosZ;


        [Title("RotationInformation")]
        [SerializeField]
        private AnimationCurve curveCar;

        /// <summary>
        /// Raised every unpaused frame while alive, with the distance travelled and whether the
        /// damage window is active.
        /// </summary>
        public event Action<float, bool> OnMove;

        public float PdistanceTraveled { get; set; }
        public float Pspeed
        {
            get { return speed; }
            // Setting exactly half the initial speed (10 when it is 20) goes to StopCharacter,
            // which starts the timed slowdown and returns the value unchanged; any other value is
            // clamped to [initialSpeed/2, MAX_SPEED], so 70 becomes 55 and 4 becomes 10.
            set { speed = value == initialSpeed / 2.0f ? StopCharacter(value) : Mathf.Clamp(value, initialSpeed / 2.0f, MAX_SPEED); }
        }
        public float PinstantSpeed { get; set; }
        /// <summary>
        /// Speed to return to after a slowdown; it is only overwritten when the current speed is at
        /// least the initial speed.
        /// </summary>
        public float PspeedBeforeOilCrash { get; set; }
        public float PmaxSpeed => MAX_SPEED;
        public float PminMaxSpeedDiff => MAX_SPEED - initialSpeed;
        public float PinitialSpeed => initialSpeed;

        /// <summary>
        /// Handles of the running lane-change tilts; a non-null handle blocks another tilt from
        /// starting.
        /// </summary>
        private Coroutine rotateCoroutineRigth;
        private Coroutine rotateCoroutineLeft;
        /// <summary>
        /// Handle of the looping vibration, stopped before any other coroutine writes the rotation.
        /// </summary>
        private Coroutine vibrationCoroutine;

        private bool takingDamage;
        public bool TakingDamage
        {
            get
            {
                return takingDamage;
            }
            set
            {
                takingDamage = value;
            }
        }

        public bool PisDead => isDead;
        public event Action OnSwipeMode;
        public event Action OnFirstSwipe;

        private bool isDead;
        private bool firstSwipeMade;
        public bool PfirstSwipeMade => firstSwipeMade;
        private Vector2 startTouchPosition;
        private Vector2 endTouchPosition;

        private CharacterController characterController;

        private CharacterLife characterLife;
        public CharacterLife Plife => characterLife;

        private BoxCollider boxCollider;

        #region Data
        private Side side = Side.Midle;
        public Side Side
        {
            get
            {
                return side;
            }

            set
            {
                side = value;
            }
        }
        #endregion Data

        #region Unity Callbacks

        private void Awake()
        {
            SetUpCharacter();
        }

        private void Start()
        {
            characterController = GetComponent<CharacterController>();

            // Runs after Awake has recorded initialPosZ, so distance is measured from the position
            // before this move.
            transform.position = Vector3.forward;
            vibrationCoroutine = StartCoroutine(VibrationAnimationCoroutine());
        }


        private void Update()
        {
            // Nothing moves while the game is paused (timeScale 0) or after Die.
            if (Time.timeScale != 0 && !isDead)
            {
                OnMove?.Invoke(PdistanceTraveled, takingDamage);
                MovementCharacter();


                // Forward motion waits for the first swipe and pauses during the damage window;
                // lane changes still run.
                if (!takingDamage && firstSwipeMade)
                {
                    ForwardMovement();
                }
            }
        }
        private void FixedUpdate()
        {
            if (Time.timeScale != 0 && !isDead && firstSwipeMade)
            {
                float deltaTime = Time.fixedDeltaTime;

                // Going through the setter clamps the result; each fixed step adds fixedDeltaTime,
                // so speed rises by 1 unit per second of game time whatever the step size, and 20
                // reaches the 55 cap after 35 s.
                Pspeed = Pspeed + deltaTime;
                // The lane-change rate grows the same way, kept within [initialSpeedDodge/2,
                // MAX_SPEED_DODGE].
                speedDodge = Mathf.Clamp(speedDodge + deltaTime, initialSpeedDodge / 2.0f, MAX_SPEED_DODGE);
            }
        }

        private void OnDisable()
        {
            // Restores the depth shrunk by AdjustColliderScaleBasedOnSpeed; CharacterLife disables
            // this component on death, so this runs then.
            boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y, colliderOriginalSizeZ);
            // SetUpCharacter resets speed, lane and flags and subscribes to OnDamageRecibe again;
            // the next line removes one subscription.
            SetUpCharacter();

            characterLife.OnDamageRecibe -= InmunityForDamage;
        }
        #endregion

        /// <summary>
        /// Fetches the collider and CharacterLife itself because it runs from Awake, before Start
        /// fetches the CharacterController.
        /// </summary>
        private void SetUpCharacter()
        {
            boxCollider = GetComponent<BoxCollider>();

            characterLife = gameObject.GetComponent<CharacterLife>();

            speed = 20.0f;
            newXPos = 0;
            side = Side.Midle;

            isDead = false;
            takingDamage = false;
            firstSwipeMade = false;
            initialSpeed = speed;
            speedDodge = initialSpeedDodge;

            initialPosZ = gameObject.transform.localPosition.z;
            colliderOriginalSizeZ = boxCollider.size.z;
            PspeedBeforeOilCrash = initialSpeed;

            // Each call adds one more subscription.
            characterLife.OnDamageRecibe += InmunityForDamage;
        }

        /// <summary>
        /// Handles CharacterLife.OnDamageRecibe. StopAllCoroutines also ends the vibration, any
        /// tilt and any slowdown before the damage coroutine starts, which is why the blink
        /// coroutine restarts the vibration itself.
        /// </summary>
        private void InmunityForDamage()
        {
            StopAllCoroutines();

            StartCoroutine(UnactiveCharacterCoroutine());
        }

        /// <summary>
        /// Damage window: speed is 0, and takingDamage blocks forward motion and tilts for 2 s.
        /// Then speed and lane-change rate return to their initial values, and the box collider
        /// stays off 4 s more, 6 s in all. Both waits use scaled time.
        /// </summary>
        private IEnumerator UnactiveCharacterCoroutine()
        {
            speed = 0.0f;
            takingDamage = true;

            StartCoroutine(TitileoCarroCoroutine());

            gameObject.GetComponent<BoxCollider>().enabled = false;

            yield return new WaitForSeconds(2.0f);

            speed = initialSpeed;
            speedDodge = initialSpeedDodge;
            takingDamage = false;

            yield return new WaitForSeconds(4.0f);

            gameObject.GetComponent<BoxCollider>().enabled = true;
        }

        /// <summary>
        /// Slowdown started by StopCharacter. The lane-change rate drops to half its initial value
        /// and speed to _speed for duration seconds of real time. Then both return to their earlier
        /// values, and the collider comes back 4 scaled seconds later.
        /// </summary>
        private IEnumerator UnactiveCharacterCoroutine(float _speed, float duration)
        {
            float speedDodgeBeforeCrash = speedDodge;

            speedDodge = initialSpeedDodge / 2.0f;

            // A second slowdown while already slowed keeps the first saved speed: at 30, speed
            // becomes 10 and 30 is saved, and a repeat while at 10 skips the save, so 30 is
            // restored.
            if (speed >= initialSpeed)
            {
                PspeedBeforeOilCrash = speed;
            }

            speed = _speed;

            gameObject.GetComponent<BoxCollider>().enabled = false;

            yield return new WaitForSecondsRealtime(duration);

            speed = PspeedBeforeOilCrash;
            speedDodge = speedDodgeBeforeCrash;
            
            yield return new WaitForSeconds(4.0f);

            gameObject.GetComponent<BoxCollider>().enabled = true;
        }

        /// <summary>
        /// Blink: hides and shows the first child every 0.4 s, with three hidden and three shown
        /// phases over 2.4 s, ending visible. It then restarts the vibration that InmunityForDamage
        /// stopped.
        /// </summary>
        private IEnumerator TitileoCarroCoroutine()
        {
            if (vibrationCoroutine != null)
            {
                StopCoroutine(vibrationCoroutine);
            }

            yield return new WaitForSeconds(0.4f);
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(0.4f);
            gameObject.transform.GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.4f);
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(0.4f);
            gameObject.transform.GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.4f);
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(0.4f);
            gameObject.transform.GetChild(0).gameObject.SetActive(true);

            vibrationCoroutine = StartCoroutine(VibrationAnimationCoroutine());
        }

        private void MovementCharacter()
        {
            #region InputMovement
            // Only the first touch counts; the swipe is decided when it ends, from its x change
            // since it began.
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.touchCount > 0)
                {
                    Touch touch = Input.GetTouch(0);

                    if (touch.phase == TouchPhase.Began)
                    {
                        startTouchPosition = touch.position;
                    }

                    if (touch.phase == TouchPhase.Ended)
                    {
                        endTouchPosition = touch.position;

                        // Positive when the finger moved left: a start of 500 and an end of 350
                        // give 150, a left swipe; a change under 100 pixels either way sets no
                        // flag.
                        float xDist = startTouchPosition.x - endTouchPosition.x;

                        if (xDist >= SWIPE_THRESHOLD)
                        {
                            swipeRigth = false;
                            swipeLeft = true;
                        }
                        else if (xDist < -SWIPE_THRESHOLD)
                        {
                            swipeLeft = false;
                            swipeRigth = true;
                        }
                    }
                }
            }

            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // These flags are overwritten every frame, so each holds only for the frame the
                // key went down.
                swipeLeft = Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow);
                swipeRigth = Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow);
            }

            #endregion InputMovement

            #region Swipe

            if (swipeRigth)
            {
                // The first swipe in any direction starts the run, even at an edge lane where the
                // lane does not change.
                NotifyFirstSwipe();

                // A right swipe moves one lane: Left to Midle, Midle to Rigth; from Rigth nothing
                // changes.
                if (Side == Side.Left)
                {
                    newXPos = 0;
                    Side = Side.Midle;

                    // The tilt and OnSwipeMode only happen if no tilt is running and no damage is
                    // in progress; the lane change happens regardless.
                    if (rotateCoroutineRigth == null && rotateCoroutineLeft == null && !takingDamage)
                    {
                        OnSwipeMode?.Invoke();
                        rotateCoroutineRigth = StartCoroutine(RotateDerechaCoroutine());
                    }
                }
                else if (Side == Side.Midle)
                {
                    newXPos = xValue;
                    Side = Side.Rigth;

                    if (rotateCoroutineRigth == null && rotateCoroutineLeft == null && !takingDamage)
                    {
                        OnSwipeMode?.Invoke();
                        rotateCoroutineRigth = StartCoroutine(RotateDerechaCoroutine());

                    }
                }

                swipeRigth = false;
            }
            else if (swipeLeft)
            {
                NotifyFirstSwipe();

                // Mirror of the right swipe: Rigth to Midle, Midle to Left.
                if (Side == Side.Rigth)
                {
                    newXPos = 0;
                    Side = Side.Midle;

                    if (rotateCoroutineLeft == null && rotateCoroutineRigth == null && !takingDamage)
                    {
                        OnSwipeMode?.Invoke();
                        rotateCoroutineLeft = StartCoroutine(RotateIzquierdaCoroutine());
                    }
                }
                else if (Side == Side.Midle)
                {
                    newXPos = -xValue;
                    Side = Side.Left;

                    if (rotateCoroutineLeft == null && rotateCoroutineRigth == null && !takingDamage)
                    {
                        OnSwipeMode?.Invoke();
                        rotateCoroutineLeft = StartCoroutine(RotateIzquierdaCoroutine());
                    }
                }

                swipeLeft = false;
            }
            #endregion SWIPE
            // The factor is fixedDeltaTime × speedDodge per frame: with 0.02 and 20, each frame
            // covers 40% of the remaining gap, and lane changes quicken as speedDodge grows.
            x = Mathf.Lerp(x, newXPos, Time.fixedDeltaTime * speedDodge);
            // Moves by the gap between smoothed x and actual x, so the CharacterController still
            // resolves collisions on the way.
            characterController.Move((x - transform.position.x) * Vector3.right);
        }

        /// <summary>
        /// Tilts the body 15° in z over 0.3 s along curveCar, then clears its handle so the next
        /// swipe can tilt, and restarts the vibration. The vibration is stopped first so only one
        /// coroutine writes the rotation.
        /// </summary>
        private IEnumerator RotateDerechaCoroutine()
        {
            if (vibrationCoroutine != null)
            {
                StopCoroutine(vibrationCoroutine);
            }

            float timeToRotate = 0.3f;

            gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);

            Vector3 tmpfinRotation = new Vector3(0, 0, gameObject.transform.localEulerAngles.z - 15.0f);
            Vector3 iniRotation = gameObject.transform.localEulerAngles;
            float t = Time.time;

            while (Time.time <= t + timeToRotate)
            {
                gameObject.transform.localEulerAngles = iniRotation + (tmpfinRotation - iniRotation) * curveCar.Evaluate((Time.time - t) / timeToRotate);
                yield return null;
            }
            gameObject.transform.localEulerAngles = tmpfinRotation;


            iniRotation = gameObject.transform.localEulerAngles;
            tmpfinRotation = Vector3.zero;

            while (Time.time <= t + timeToRotate)
            {
                gameObject.transform.localEulerAngles = iniRotation + (tmpfinRotation - iniRotation) * curveCar.Evaluate((Time.time - t) / timeToRotate);
                yield return null;
            }

            gameObject.transform.localEulerAngles = tmpfinRotation;
            rotateCoroutineRigth = null;

            vibrationCoroutine = StartCoroutine(VibrationAnimationCoroutine());
        }
        /// <summary>
        /// Left-swipe counterpart of RotateDerechaCoroutine, with the same timing and handle rules.
        /// </summary>
        private IEnumerator RotateIzquierdaCoroutine()
        {
            if (vibrationCoroutine != null)
            {
                StopCoroutine(vibrationCoroutine);
            }

            float timeToRotate = 0.3f;

            gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);

            Vector3 iniRotation = gameObject.transform.localEulerAngles;

            Vector3 tmpfinRotation = new Vector3(0, 0, gameObject.transform.localEulerAngles.z - 15.0f);

            float t = Time.time;

            while (Time.time <= t + timeToRotate)
            {
                gameObject.transform.localEulerAngles = iniRotation - (tmpfinRotation + iniRotation) * curveCar.Evaluate((Time.time - t) / timeToRotate);
                yield return null;
            }
            gameObject.transform.localEulerAngles = tmpfinRotation;

            iniRotation = gameObject.transform.localEulerAngles;

            tmpfinRotation = Vector3.zero;

          

            while (Time.time <= t + timeToRotate)
            {
                gameObject.transform.localEulerAngles = iniRotation - (tmpfinRotation + iniRotation) * curveCar.Evaluate((Time.time - t) / timeToRotate);
                yield return null;
            }

            gameObject.transform.localEulerAngles = tmpfinRotation;

            rotateCoroutineLeft = null;


            vibrationCoroutine = StartCoroutine(VibrationAnimationCoroutine());
        }

        /// <summary>
        /// SimpleMove takes a velocity in units per second and applies gravity; distance and
        /// collider depth are then updated from the result.
        /// </summary>
        private void ForwardMovement()
        {
            characterController.SimpleMove(Vector3.forward * speed);

            PinstantSpeed = speed;

            PdistanceTraveled = gameObject.transform.localPosition.z - initialPosZ;

            AdjustColliderScaleBasedOnSpeed();
        }

        /// <summary>
        /// Only sets the flag: Update and FixedUpdate stop moving the character, and the vibration
        /// loop exits on its next frame.
        /// </summary>
        public void Die()
        {
            isDead = true;
        }

        /// <summary>
        /// Idle shake: after cancelling any tilt and zeroing rotation, it swings z within ±width
        /// along curveCar until Die, flipping direction every VIBRATION_FRECUENCE seconds. The
        /// width is 0.8° while CharacterLife has at least one life and 2.5° otherwise, chosen once
        /// per start.
        /// </summary>
        IEnumerator VibrationAnimationCoroutine()
        {
            if (rotateCoroutineLeft != null)
            {
                StopCoroutine(rotateCoroutineLeft);
            }

            if (rotateCoroutineRigth != null)
            {
                StopCoroutine(rotateCoroutineRigth);
            }

            rotateCoroutineLeft = null;
            rotateCoroutineRigth = null;

            float timeToRotate = VIBRATION_FRECUENCE;

            bool goingLeft = true;

            gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);

            Vector3 iniRotation = gameObject.transform.localEulerAngles;
            float vibrationWidth = characterLife.Plifes >= 1 ? VIBRATION_INITIAL_WIDTH : VIBRATION_DAMAGED_WIDTH;

            Vector3 leftRotation = new Vector3(0, 0, gameObject.transform.localEulerAngles.z - vibrationWidth);
            Vector3 rightRotation = new Vector3(0, 0, gameObject.transform.localEulerAngles.z + vibrationWidth);
            Vector3 finRotation = Vector3.zero;

            float t = 0;

            while (!isDead)
            {
                finRotation = goingLeft ? leftRotation : rightRotation;
                gameObject.transform.localEulerAngles = iniRotation - (finRotation + iniRotation) * curveCar.Evaluate(t / timeToRotate);

                t += Time.deltaTime;

                if (t >= timeToRotate)
                {
                    t = 0;
                    goingLeft = !goingLeft;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Returns its argument so the Pspeed setter stores it while the slowdown coroutine runs.
        /// </summary>
        private float StopCharacter(float _speed)
        {
            StartCoroutine(UnactiveCharacterCoroutine(_speed, UNACTIVE_CHARACTER_DURATION));

            return _speed;
        }

        /// <summary>
        /// Raises OnFirstSwipe once per setup; SetUpCharacter clears the flag.
        /// </summary>
        private void NotifyFirstSwipe()
        {
            if (!firstSwipeMade)
            {
                OnFirstSwipe?.Invoke();
                firstSwipeMade = true;
            }
        }

        /// <summary>
        /// Shrinks collider depth as speed rises above the initial speed, with minZ a third of the
        /// current depth. With original and current depth 3, initial speed 20 and the gap of 35,
        /// depth stays 3 at speed 20. At 55, minZ is 1 and depth becomes 2, the lower clamp 2 ×
        /// minZ.
        /// </summary>
        private void AdjustColliderScaleBasedOnSpeed()
        {
            float minZ = boxCollider.size.z * (1.0f / 3.0f);

            boxCollider.size =
                new Vector3(boxCollider.size.x, boxCollider.size.y,
                            Mathf.Clamp(colliderOriginalSizeZ - minZ * ((PinstantSpeed - PinitialSpeed) / PminMaxSpeedDiff), minZ * 2.0f, colliderOriginalSizeZ));
        }
    }
}
