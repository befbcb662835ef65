/*
 * Groups the taxi's feedback: particles, FModHandler sound events, VisualFXManager effects for oil
 * and coins, a camera impulse, FOV changes through FOVController, a stun blink and an idle shake.
 * SetUp must run first, because the FOV and impulse calls use the components it fetches. Each FOV
 * effect schedules RestartFOV by name with Invoke, replacing any pending restart, and RestartFOV
 * reports through OnFOVRestarted whether the oil effect was active. The caller starts the
 * coroutines, and the shake never ends on its own.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;

namespace Conduction
{
    public class TaxiEffects : MonoBehaviour
    {
        private const float ACCELERATE_DURATION = 1.0f;

        private const float VIBRATION_INITIAL_WIDTH = 2.0f;
        private const float VIBRATION_DAMAGED_WIDTH = 5.0f;
        private const float VIBRATION_PERIOD = 0.05f;

        private const float STUN_DURATION = 1.0f;
        /// <summary>
        /// Length of one hide/show blink cycle in the stun, in unscaled seconds.
        /// </summary>
        private const float BLINK_PERIOD = 0.75f;

        [SerializeField] private Transform coinEffectPivot;

        public bool isDead = false;

        [SerializeField] private ParticleSystem[] escapeSmoke;
        [SerializeField] private ParticleSystem crash;
        [SerializeField] private ParticleSystem damaged;

        private FOVController fov;

        private CinemachineImpulseSource impulseSource;

        public System.Action OnStoppingStun;
        public System.Action<bool> OnFOVRestarted;

        public bool PisStunned { get; private set; }
        public bool PisOiled { get; private set; }

        #region Data
        public float _accelerateDuration => ACCELERATE_DURATION;
        #endregion

        public void SetUp()
        {
            fov = GetComponent<FOVController>();

            impulseSource = GetComponent<CinemachineImpulseSource>();

            PisOiled = false;
            PisStunned = false;

            isDead = false;
        }

        public void PlayObstacleCrashEffect()
        {
            crash.Play();

            FModHandler.Play("event:/MiniGameTaxy/Choque");

            damaged.Play();

            FModHandler.Play("event:/MiniGameTaxy/AfterCrash");

            impulseSource.GenerateImpulse();
        }

        public void PlayOilEffect(GameObject uiManager)
        {
            FModHandler.Play("event:/MiniGameTaxy/Aceite");

            // UI tagged MobileUI holds the effect under a nested child; any other UI holds it
            // under its own transform.
            Component oilVFX = VisualFXManager.Instance.PlayVFXAt("Oil", Vector3.zero, !uiManager.CompareTag("MobileUI") ? uiManager.transform : uiManager.transform.GetChild(3).GetChild(0));

            // Zeroing the local position puts the effect at its parent's origin.
            oilVFX.transform.localPosition = Vector3.zero;
        }

        public void PlayCoinEffect()
        {
            FModHandler.Play("event:/MiniGameTaxy/Coin");

            VisualFXManager.Instance.PlayVFXAt("Coin", coinEffectPivot.position, coinEffectPivot, Quaternion.identity);
        }

        /// <summary>
        /// Idle shake: swings z within ±width along curveCar, flipping every VIBRATION_PERIOD for
        /// as long as the caller keeps it running. The width is 2° while the taxi has taken no hit
        /// and 5° after one, chosen once per start.
        /// </summary>
        public IEnumerator VibrationAnimationCoroutine(TaxiLife life, AnimationCurve curveCar)
        {
            float t = 0;

            bool goingLeft = true;

            bool isGoodTaxi = life.PhitsToDie == life.PmaxHitsToDie;

            float vibrationWidth = isGoodTaxi ? VIBRATION_INITIAL_WIDTH : VIBRATION_DAMAGED_WIDTH;

            transform.localRotation = Quaternion.Euler(Vector3.zero);

            Vector3 iniRotation = transform.localEulerAngles;
            Vector3 finRotation = new(0.0f, 0.0f, transform.localEulerAngles.z + vibrationWidth * (goingLeft ? -1 : +1));

            while (true)
            {
                transform.localEulerAngles = iniRotation - (finRotation + iniRotation) * curveCar.Evaluate(t / VIBRATION_PERIOD);

                // The frame that reaches the period is drawn at the curve's end before the next
                // swing resets rotation and target.
                if (t >= VIBRATION_PERIOD)
                {
                    t = 0;
                    goingLeft = !goingLeft;

                    transform.localRotation = Quaternion.Euler(Vector3.zero);

                    iniRotation = transform.localEulerAngles;
                    finRotation = new(0.0f, 0.0f, transform.localEulerAngles.z + vibrationWidth * (goingLeft ? -1 : +1));
                }

                t += Time.deltaTime;

                yield return null;
            }
        }

        /// <summary>
        /// Stun blink in unscaled time, so it runs while the game is paused or slowed. Trace:
        /// hidden until 0.25 s, shown until 0.5 s, hidden until 1.0 s, shown until 1.25 s; the 1 s
        /// stun check then ends the loop and the child is left shown.
        /// </summary>
        public IEnumerator StunEffectCoroutine()
        {
            float startTime = Time.unscaledTime;
            float blinkTime;
            float timer;

            timer = blinkTime = startTime;

            PisStunned = true;

            // The engine sound stops for the stun, and this coroutine does not restart it.
            EngineSFXSetActive(false);

            do
            {
                transform.GetChild(0).gameObject.SetActive(false);

                while (timer < blinkTime + BLINK_PERIOD / 3)
                {
                    timer += Time.unscaledDeltaTime;

                    yield return null;
                }

                transform.GetChild(0).gameObject.SetActive(true);

                while (timer < blinkTime + BLINK_PERIOD * 2 / 3)
                {
                    timer += Time.unscaledDeltaTime;

                    yield return null;
                }

                // blinkTime moves on while timer sits at its +0.5 s mark, so the next hidden phase
                // lasts half a period rather than a third.
                blinkTime += BLINK_PERIOD;

                yield return null;
            }
            while (timer < startTime + STUN_DURATION);

            PisStunned = false;

            transform.GetChild(0).gameObject.SetActive(true);

            OnStoppingStun?.Invoke();
        }

        public void EscapeSmokeSetActive(bool setActive)
        {
            for (int i = 0; i < escapeSmoke.Length; i++)
            {
                if (setActive)
                {
                    escapeSmoke[i].Play();
                }
                else
                {
                    escapeSmoke[i].Stop();
                }
            }
        }

        private void RestartFOV()
        {
            fov.LeanToValue(fov.PusualFOV, fov.PinitialCamPosZ);

            // Listeners read PisOiled before it is cleared.
            OnFOVRestarted?.Invoke(PisOiled);

            PisOiled = false;
        }

        /// <summary>
        /// Starts a named FOV effect and schedules the return to the usual FOV after a per-effect
        /// delay; an unknown name only schedules the return, with no delay.
        /// </summary>
        public void PlayFOVEffectByName(string fovEffectName, float? normalizedMomentum = null)
        {
            float fovEffectTime = 0.0f;

            switch (fovEffectName)
            {
                case "Accelerate":
                    fov.LeanToValue(fov.PusualFOV + fov.PfovPortion * 2.0f, fov.PinitialCamPosZ + 1.0f, 0.2f);

                    fovEffectTime = 1.0f;

                    FModHandler.Play("event:/MiniGameTaxy/Acelerar");

                    break;
                case "Obstacle":
                    // FOV falls as momentum rises: with PminFOV 60, PminMaxFOVDiff 20 and momentum
                    // 0.25 it is 60 + 20 × 0.75 = 75. Without a momentum the FOV is left as is,
                    // but the 0.25 s return is still scheduled.
                    if (normalizedMomentum != null) fov.SetValue(fov.PminFOV + fov.PminMaxFOVDiff * (1.0f - (float)normalizedMomentum));

                    fovEffectTime = 0.25f;

                    break;
                case "Oil":
                    // Cancels every pending Invoke on this component, including a scheduled
                    // RestartFOV.
                    CancelInvoke();

                    fov.LeanToValue(fov.PminFOV, fov.PinitialCamPosZ + 1.25f, 0.2f, 0.1f);

                    fovEffectTime = 0.5f;

                    PisOiled = true;

                    break;
                default:
                    break;
            }

            // Only one return stays pending, so a newer effect replaces the timing of an older
            // one.
            CancelInvoke("RestartFOV");
            Invoke("RestartFOV", fovEffectTime);
        }

        public void StopAllFOVEffects()
        {
            FModHandler.Stop("event:/MiniGameTaxy/AfterCrash");

            fov.CancelLeans();
        }

        public void StopAllLeanTweens()
        {
            LeanTween.cancel(gameObject);
        }

        public void PlayAudioByName(string audioName)
        {
            if (audioName == "HorizontalMove")
            {
                FModHandler.Play("event:/MiniGameTaxy/CambioDirec");
            }
        }

        /// <summary>
        /// true plays the loop and start events and schedules ActivateEngineSFX; false stops those
        /// two and the after-crash sound.
        /// </summary>
        public void EngineSFXSetActive(bool setActive)
        {
            if (setActive)
            {
                FModHandler.Play("event:/MiniGameTaxy/AutoLoop");
                FModHandler.Play("event:/MiniGameTaxy/Start");

                Invoke("ActivateEngineSFX", 2.481f); // This value depends on the lenght of the SFX Start song

                return;
            }

            FModHandler.Stop("event:/MiniGameTaxy/AutoLoop");
            FModHandler.Stop("event:/MiniGameTaxy/Start");

            FModHandler.Stop("event:/MiniGameTaxy/AfterCrash");
        }

        private void ActivateEngineSFX()
        {
        }
    }
}
