/*
 * Runs a driving minigame around one Character: Awake finds the character, UI manager, FOV
 * controller and impulse source, and hooks the move and first-swipe events, while Start hooks the
 * character's life events. Each move adds distance to the score and can widen the camera FOV at
 * speed thresholds, scheduling ReduceFOV two seconds later. canAccelerate blocks further widening
 * until ReduceFOV or a RestartFOV overload sets it again. Damage and oil crashes cancel pending
 * FOV work and lean back toward the base FOV, and losing stops the audio, shows the end screen and
 * unhooks the events.
 */
using UnityEngine;
using System;

using Cinemachine;

namespace Conduction
{
    public class ConductionGameManager : MonoBehaviour
    {
        public static ConductionGameManager instance;
        Character character;

        CinemachineImpulseSource impulse;
        TheUIManager uiManager;
        FOVController fov;

        const int FOV_CHANGES_CANT = 3;
        const int COIN_PRIZE = 1;
        const float TIME_TO_ACCELERATE = 10;
        float accelerateTimer;
        float score;
        bool canAccelerate;
        [SerializeField] GameObject [] touchToStartPanels;

        /// <summary>
        /// Splits the character's speed range into FOV_CHANGES_CANT + 1 = 4 bands; a range of 20
        /// gives thresholds every 5 units.
        /// </summary>
        public float PvelocityThresholdFraction => (character.PminMaxSpeedDiff) / (FOV_CHANGES_CANT + 1);
        /// <summary>
        /// Splits the FOV range into 3 steps; a range of 30 gives steps of 10.
        /// </summary>
        public float PfovValuesFraction => (fov.PminMaxFOVDiff) / FOV_CHANGES_CANT;

        private void Awake() 
        {
            instance = this;
            SetUpGame();
            character.OnMove += UpdateScoreCount;
            character.OnFirstSwipe += SetFalseTouchToStartPanelImages;
        }

        private void Start() 
        {
            character.Plife.OnLose += EndGame;
            character.Plife.OnDamageRecibe += CamShake;
            character.Plife.OnOilCrash += CharacterCrashedOil;
        }

        private void FixedUpdate() 
        {
            accelerateTimer += Time.fixedDeltaTime;
        }

        private void OnDisable() 
        {
            character.Plife.OnLose -= EndGame;
            character.OnMove -= UpdateScoreCount;
            character.Plife.OnDamageRecibe -= CamShake;
            character.Plife.OnOilCrash -= CharacterCrashedOil;
            character.OnFirstSwipe -= SetFalseTouchToStartPanelImages;
        }

        private void UpdateCoinCount()
        {
            uiManager.UpdateCoins(COIN_PRIZE);
        }

        private void UpdateScoreCount(float distance, bool takingDamage)
        {
            // True when the instant speed is strictly between initial and max and at most 0.1
            // above a multiple of the band size; with bands of 5, a speed of 10.05 gives 10.05 % 5
            // = 0.05 and passes.
            bool fovChange1 = character.PinstantSpeed > character.PinitialSpeed &&
            character.PinstantSpeed < character.PmaxSpeed && character.PinstantSpeed % PvelocityThresholdFraction <= 0.1f;
            // At or above max speed, widening repeats only once accelerateTimer, which FixedUpdate
            // advances, reaches 10 seconds.
            bool fovChage2 = character.Pspeed >= character.PmaxSpeed && accelerateTimer >= TIME_TO_ACCELERATE;
            if((fovChange1 || fovChage2) && canAccelerate) //Chage FOV Lean
            {
                accelerateTimer = 0;
                fov.CancelLeans();
                // Leans to two FOV steps above the minimum, e.g. 60 + 2 * 10 = 80. The string
                // Invoke targets ReduceFOV by name, which pulls back to one step above the minimum
                // and re-enables widening.
                fov.LeanToValue(PfovValuesFraction * 2 + fov.PminFOV, -6.5f, 0.4f);
                Invoke("ReduceFOV", 2f);
                canAccelerate = false;
            }

            if(!takingDamage) //Score
            {
                score += distance;
                // Converts score to thousands using Math.Round's default round-half-to-even, so
                // 2500 becomes 2.
                double meters = Math.Round(score / 1000, 0);
                // Only even values are sent to the UI, so the display moves from 2 to 4 to 6.
                if(meters >= 0 && meters % 2 == 0)
                {
                    uiManager.UpdateScore(Mathf.Clamp((float)meters, 0, 999999), "m");
                }
            }
        }

        private void SetUpGame()
        {
            character = FindObjectOfType<Character>();
            impulse = GetComponent<CinemachineImpulseSource>();
            fov = GetComponent<FOVController>();
            uiManager = FindObjectOfType<TheUIManager>();
            score = 0;
            canAccelerate = true;
            accelerateTimer = 0;

            // Panels are shown only while the character is not dead, so the call from EndGame
            // after character.Die() can leave them hidden.
            foreach(var s in touchToStartPanels)
            {
                if (!character.PisDead)
                {
                    s.SetActive(true);
                }
            }
        }

        private void CamShake()
        {
            // Cancels a pending ReduceFOV so it cannot override the restart lean started below.
            CancelInvoke("ReduceFOV");
            fov.CancelLeans();
            // Faster driving gives a shorter return lean. With initial speed 10, range 20 and
            // instant speed 15, the result is 1 - 5/20 = 0.75 seconds. Below initial speed, the
            // doubled initial speed makes the value 1 - initial / range. It is clamped to 0.1..1.
            float multiplier = 1 -
                ((character.PinstantSpeed < character.PinitialSpeed ? character.PinitialSpeed * 2 : character.PinstantSpeed) - character.PinitialSpeed) / character.PminMaxSpeedDiff;
            RestartFOV(Mathf.Clamp(multiplier, 0.1f, 1f));
            impulse.GenerateImpulse();
        }

        private void ReduceFOV()
        {
            fov.CancelLeans();
            fov.LeanToValue(fov.PminFOV + PfovValuesFraction, fov.PinitialCamPosZ + 1, 3, 3);
            canAccelerate = true;
        }

        private void RestartFOV(float fovLeanDuration)
        {
            fov.CancelLeans();
            fov.LeanToValue(fov.PminFOV, fov.PinitialCamPosZ, fovLeanDuration);
            canAccelerate = true;
        }

        /// <summary>
        /// This parameterless overload is the one reached by Invoke("RestartFOV") after an oil
        /// crash.
        /// </summary>
        private void RestartFOV()
        {
            fov.CancelLeans();
            fov.LeanToValue(fov.PminFOV, fov.PinitialCamPosZ, 1f);
            canAccelerate = true;
        }

 
        public void EndGame(bool fb)
        {
            FModHandler.Stop("event:/MiniGameTaxy/AfterCrash");
            FModHandler.Stop("event:/MiniGameTaxy/Acelerar");
            FModHandler.Stop("event:/MiniGameTaxy/AutoLoop");
            
            uiManager.ActivateEnd();
            character.Die();
            // Re-finds references and resets score, timer and canAccelerate for the next round.
            SetUpGame();
            character.Plife.OnLose -= EndGame;
            character.OnMove -= UpdateScoreCount;
            character.Plife.OnDamageRecibe -= CamShake;
            character.Plife.OnOilCrash -= CharacterCrashedOil;
        }

        public void CharacterCrashedOil()
        {
            CancelInvoke("ReduceFOV");
            fov.CancelLeans();
            // An oil crash drops speed to half the initial speed, whatever the current speed is.
            character.Pspeed = character.PinitialSpeed / 2;
            // Briefly narrows the FOV to 80% of the minimum, then restores it one second later.
            fov.LeanToValue(fov.PminFOV * 0.8f, fov.PinitialCamPosZ, 0.1f, 0.3f);
            Invoke("RestartFOV", 1f);
        }

        public void ExitGame()
        {
            character.Plife.EndGame();
            FModAudioManager.ConductionOut();
        }

        /// <summary>
        /// Called on the first swipe to hide every touch-to-start panel.
        /// </summary>
        void SetFalseTouchToStartPanelImages()
        {
            foreach (var touchToStart in touchToStartPanels) 
            {
                touchToStart.SetActive(false);
            }
        }
    } 
}
