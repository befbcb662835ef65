/*
 * Times when water starts to flow from this tube. Enabling it resets its state and subscribes to
 * the game start and to press events. On game start, the pressure indicator fills over the wait
 * time and the valve opens so OnStartingWaterFlow fires as the wait ends. Holding a press fills
 * the indicator faster, and when it is full OnPressedTimeout fires and flow starts at once.
 * pressedTime is static and shared by all start tubes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Tubing
{
    public class StartTube : Tube
    {
        const float VALVE_ROT_DURATION = 3f;
        const float VALVE_ROT_VELOCITY = -1f;
        [SerializeField] float maxPressedTime = 0.8f;

        bool started = false;
        float indicatorScaleX;

        Transform valve;
        ParticleSystem particles;

        Image pressedIndicator;
        static float pressedTime;
        float deltaT = 0f;
        float pressedTimeSpeed;
        float fillPercentage;
        float pressedTimeUsed;

        bool start = true;

        public UnityEngine.Vector2 _CurrentCoordinates { get; set; }
        float _WaterWaitTime { get; set; }

        bool _ValveColliderEnabled
        {
            get => valve.GetComponent<Collider>().enabled;
            set => valve.GetComponent<Collider>().enabled = value;
        }

        public Action<StartTube> OnStartingWaterFlow;
        public Action OnPressedTimeout;
        private void OnEnable()
        {
            SetUp();
        }
        private void OnDisable()
        {
            Dragger.OnPressing -= PressingCount;
            TubingGameManager.OnStartingGame -= HandleStartingGame;
        }
        private void SetUp()
        {
            started = false;

            pressedTime = 0;
            pressedTimeUsed = 0;
            deltaT = 0f;

            // The indicator is the Image tagged "Finish". Its y scale is the fill fraction from 0
            // to 1, and it starts empty.
            pressedIndicator = GameObject.FindGameObjectWithTag("Finish").GetComponent<Image>();
            particles = GetComponentInChildren<ParticleSystem>();
            valve = transform.GetChild(0);
            valve.rotation = Quaternion.identity;
            _ValveColliderEnabled = false;
            particles.Play();

            // Adds the handler on every enable; OnDisable removes it, so each tube reacts to a
            // game start once.
            TubingGameManager.OnStartingGame += HandleStartingGame;

            Dragger.OnPressing += PressingCount;

            pressedIndicator.transform.localScale = new Vector3(1, 0, 1);
        }
        private void HandleStartingGame(float waterWaitTime)
        {
            _ValveColliderEnabled = true;
            _WaterWaitTime = waterWaitTime;
            LeanTween.scaleY(pressedIndicator.gameObject, 1f, waterWaitTime);
            // Begins opening the valve VALVE_ROT_DURATION before the wait ends, so water flows
            // when the wait ends.
            Invoke("ActivateValve", waterWaitTime - VALVE_ROT_DURATION);
        }
        /// <summary>
        /// Timed path: turns the valve half a turn over VALVE_ROT_DURATION, and only then starts
        /// the flow.
        /// </summary>
        public void ActivateValve()
        {
            particles.Stop();
            valve.rotation = Quaternion.identity;
            LeanTween.rotateZ(valve.gameObject, 180f, VALVE_ROT_DURATION);
            Invoke("StartWaterFlow", VALVE_ROT_DURATION); 
        }

        /// <summary>
        /// Immediate path: starts the flow after the given delay, with no valve animation.
        /// </summary>
        public void ActivateValve(float waterWaitTime)
        {
            particles.Stop();
            Invoke("StartWaterFlow", waterWaitTime);
        }

        private void StartWaterFlow()
        {
            started = true;
            OnStartingWaterFlow?.Invoke(this);
        }

        void PressingCount(bool isPressing)
        {
            if (isPressing)
            {
                // On the first call of a press, the elapsed time is read back from the fill. A
                // fill of 0.4 with a 10 s wait gives a pressedTime of 4.
                if (start)
                {
                    deltaT = 0f;
                    start = false;
                    fillPercentage = pressedIndicator.transform.localScale.y;
                    pressedTime = fillPercentage * _WaterWaitTime;
                    Debug.Log($"Pressed time at {pressedTime}");

					FModHandler.Play("event:/MiniGameSewers/OnPressTube");
				}
				float rotationRatio = 0f;
                int sTCount = TubingGameManager.instance._StartTubesCount;

                valve.Rotate(Vector3.forward, -1f);
                // Cancels the automatic fill tween so the press can set the scale directly.
                if (LeanTween.isTweening(pressedIndicator.gameObject))
                {
                    LeanTween.cancel(pressedIndicator.gameObject);
                }

                rotationRatio = Mathf.Clamp((pressedTime + deltaT) / _WaterWaitTime, 0f, 1f);
                pressedIndicator.transform.localScale = new Vector3(1f, rotationRatio, 1f);
                Debug.Log($"Pressure meter value is {rotationRatio}");
                if (rotationRatio >= 1)
                {
                    OnPressedTimeout?.Invoke();
                    // CancelInvoke drops the pending timed valve or flow call, so the flow starts
                    // only once.
                    if (!started)
                    {
                        CancelInvoke();
                        ActivateValve(0);
                    }
                }

                float deltaTime = Time.deltaTime;
                float maxPTime = 0f;
                // Press speed is the remaining wait divided by the press time still allowed. With
                // a fill of 0.4, a 10 s wait and no time used, (1 - 0.4) * 10 / 0.8 gives 7.5, and
                // the speed grows as pressedTimeUsed nears maxPressedTime. Every subscribed start
                // tube handles the same press, so each step is divided by the start tube count.
                maxPTime = Mathf.Clamp(maxPressedTime - pressedTimeUsed, 0f, 1f);
                pressedTimeSpeed = (1f - fillPercentage) * _WaterWaitTime / maxPTime;
                deltaT += (deltaTime / (sTCount > 0 ? sTCount : 1)) * pressedTimeSpeed;
                
                if (pressedTimeUsed < maxPressedTime)
                {
                    pressedTimeUsed += deltaTime;
                }
                Debug.Log($"Pressed time speed = {pressedTimeUsed} | Pressed time used = {maxPTime}");
                return;
            }

            // On release, the next press reads the fill afresh, and the indicator tweens toward
            // full over the timer's current tick count.
            start = true;
            LeanTween.scaleY(pressedIndicator.gameObject, 1, TubingUIManager.instance._TimerCurrentTicksCount);
        }
    }
}
