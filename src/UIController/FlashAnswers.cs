/*
 * Animates the answer panel between its drag-answers and send-answers states, driven by the parent
 * question container's events. An answer runs ActivateSequence: the cards fade out, the flash bar
 * sweeps, the send and return buttons scale in and become clickable, then a brief glow plays.
 * Cancelling plays ResetSequence, which reverses all of it, and enabling the object runs the same
 * reset with zero durations. Each entry point stops the other coroutine and cancels running tweens
 * first, so the two states never animate at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace UIController
{
    public class FlashAnswers : MonoBehaviour
    {
        [Header("Buttons")]
        [SerializeField] GameObject sendButton = default;
        [SerializeField] GameObject returnButton = default;
        [SerializeField] float buttonInTime = default;
        [SerializeField] float buttonOutTime = default;
        [SerializeField] AnimationCurve btnsIn = default;
        [SerializeField] AnimationCurve btnsOut = default;
        [SerializeField] AnimationCurve moveCurve = default;
        [Header("Text")]
        [SerializeField] TextMeshProUGUI gragTxt = default;
        [Header("Flash")]
        [SerializeField] Transform mask = default;
        [SerializeField] Image emissionImage = default;
        [SerializeField] RectTransform flashImage = default;
        [SerializeField] float alphaTime = default;
        [SerializeField] float moveTime = default;
        [Header("Answer")]
        [SerializeField] CanvasGroup group = default;
        [SerializeField] float answersInTime = default;
        [SerializeField] float answersOutTime = default;
        City.QuestionContainer container;
        Coroutine activateCoroutine;
        Coroutine resetCoroutine;
        /// <summary>
        /// Set before a reset is started and when activation begins; ResetSequence proceeds only
        /// while it is set, and then clears it.
        /// </summary>
        bool hasEntered;

        private void Awake()
        {
            // A QuestionContainer must exist above this object, since OnEnable subscribes to it.
            container = GetComponentInParent<City.QuestionContainer>();
        }
        private void OnEnable()
        {
            container.OnAnswer += CallSequence;
            container.OnCancelAnswer += ResetWithTime;
            // Snaps the panel to its initial state each time the object is enabled.
            ResetWith0Time();
        }
        private void OnDisable()
        {
            container.OnAnswer -= CallSequence;
            container.OnCancelAnswer -= ResetWithTime;
        }

        private void ResetWith0Time()
        {
            //para todas las corrutinas que haya en movimiento
            if (activateCoroutine != null) StopCoroutine(activateCoroutine);
            hasEntered = true;
            activateCoroutine = null;

            CancelAll();

            //lanza la corrutina de reset
            if (resetCoroutine != null) StopCoroutine(resetCoroutine);
            resetCoroutine = null;
            // A new reset always starts here, after any previous one was stopped.
            if (resetCoroutine == null) resetCoroutine = StartCoroutine(ResetSequence(true));
        }
        private void ResetWithTime()
        {
            //para todas las corrutinas que haya en movimiento
            if (activateCoroutine != null) StopCoroutine(activateCoroutine);
            hasEntered = true;
            activateCoroutine = null;

            CancelAll();

            //lanza la corrutina de reset
            if (resetCoroutine != null) StopCoroutine(resetCoroutine);
            resetCoroutine = null;
            if (resetCoroutine == null) resetCoroutine = StartCoroutine(ResetSequence());
        }

        //--corrutinas---------------------------
        private void CallSequence(int[] a)
        {
            //para todas las corrutinas que haya en movimiento
            if (resetCoroutine != null) StopCoroutine(resetCoroutine);
            hasEntered = false;
            resetCoroutine = null;

            // Tweens are cancelled so the activation does not fight a half-finished reset; a
            // running activation is left to finish, since a new one starts only when
            // activateCoroutine is null.
            CancelAll();

            //activa el flash
            if (activateCoroutine == null) activateCoroutine = StartCoroutine(ActivateSequence());
        }

        IEnumerator ActivateSequence()
        {
            // Set synchronously, because StartCoroutine runs this body up to its first yield
            // before CallSequence returns.
            hasEntered = true;

            //label background se quita
            mask.transform.SetSiblingIndex(transform.childCount - 1);

            FModHandler.Play("event:/UserInteface/Flash");

            //deshabilitar botones
            returnButton.GetComponent<Button>().interactable = false;
            sendButton.GetComponent<Button>().interactable = false;
            //desaparición de las cartas
            LeanTween.alphaCanvas(group, 0, answersOutTime).setIgnoreTimeScale(true);

            //movimiento de la barra
            LeanTween.moveLocalX(flashImage.gameObject, 2000, moveTime).setEaseInCubic().setIgnoreTimeScale(true);
            // All waits and tweens use unscaled time, so the sequence plays even with
            // Time.timeScale at 0.
            yield return new WaitForSecondsRealtime(answersOutTime);

            LeanTween.scale(sendButton, Vector3.one, buttonInTime).setEase(btnsIn).setIgnoreTimeScale(true);
            LeanTween.scale(returnButton, Vector3.one, buttonInTime).setEase(btnsIn).setIgnoreTimeScale(true);

            gragTxt.text = "Envía las respuestas"; //texto nuevo si es necesario

            // The buttons become clickable at 70% of the scale-in; with buttonInTime 0.5 that is
            // after 0.35 seconds.
            yield return new WaitForSecondsRealtime(buttonInTime * 0.7f); //espera 0.7th de la anim
            sendButton.GetComponent<Button>().interactable = true;
            returnButton.GetComponent<Button>().interactable = true;

            //fogonazo de titileo
            LeanTween.color(emissionImage.transform as RectTransform, new Color(1, 1, 1, 0.2f), alphaTime).setIgnoreTimeScale(true);
            // The glow rises to alpha 0.2 over alphaTime, then fades back to 0 over the same time.
            yield return new WaitForSecondsRealtime(alphaTime);
            LeanTween.color(emissionImage.transform as RectTransform, new Color(1, 1, 1, 0), alphaTime).setIgnoreTimeScale(true);

            // Cleared so the next answer can start a new activation.
            activateCoroutine = null;
        }
        IEnumerator ResetSequence(bool time0 = false)
        {
            // Exits without animating when hasEntered has not been set by an activation or a reset
            // request.
            if (!hasEntered) { resetCoroutine = null; yield break; }
            hasEntered = false;

            FModHandler.Stop("event:/UserInteface/Flash");
            //flash se desactiva
            LeanTween.moveLocalX(flashImage.gameObject, -2000, time0 ? 0 : moveTime / 5).setIgnoreTimeScale(true);

            //deshabilitar botones
            sendButton.GetComponent<Button>().interactable = false;
            returnButton.GetComponent<Button>().interactable = false;

            //desaparicion de los botones
            LeanTween.scale(sendButton, Vector3.zero, time0 ? 0 : buttonOutTime).setEase(btnsOut).setIgnoreTimeScale(true);
            LeanTween.scale(returnButton, Vector3.zero, time0 ? 0 : buttonOutTime).setEase(btnsOut).setIgnoreTimeScale(true);

            LeanTween.color(emissionImage.transform as RectTransform, new Color(1, 1, 1, 0), time0 ? 0 : alphaTime / 2).setIgnoreTimeScale(true);

            gragTxt.text = "Arrastra las respuestas";
            //aparición de las cartas
            LeanTween.alphaCanvas(group, 1, time0 ? 0 : answersInTime).setIgnoreTimeScale(true);

            resetCoroutine = null;
        }

        /// <summary>
        /// Stops tweens on every object the two sequences animate, including the emission image's
        /// RectTransform used by LeanTween.color.
        /// </summary>
        void CancelAll()
        {
            //cancelar animaciones en marcha
            LeanTween.cancel(sendButton);
            LeanTween.cancel(returnButton);
            LeanTween.cancel(flashImage.gameObject);
            LeanTween.cancel(emissionImage.transform as RectTransform);
            LeanTween.cancel(group.gameObject);
        }
    }
}
