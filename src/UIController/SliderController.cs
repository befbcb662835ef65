/*
 * Shows the answer slider's arrows and bars, and lets the content scroll, only when more than four
 * draggable answers are present. LateUpdate recounts them each frame unless an answer has been
 * submitted. Submitting locks the draggables, scrolls back to the start and hides the controls
 * until the container reports a reset or cancel. Dragging an answer turns scrolling off, and
 * dropping it turns scrolling back on.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace UIController
{
    public class SliderController : MonoBehaviour
    {
        [SerializeField] Scrollbar scrollBar = default;
        [SerializeField] Image[] slider = default; //las barras
        [SerializeField] Image leftArrow = default; //las flechas del slider
        [SerializeField] Image rightArrow = default; //las flechas del slider
        [SerializeField] Transform content = default; //contenido de mis respuestas

        Image scrollImg; //el color del scrollbar
        ScrollRect scrollRec; //activa o descativa si se puede mover o no el contenido;

        City.QuestionContainer container;
        SimpleDraggable[] answers;
        bool hasAnswered;
        bool isDragging;

        private void Awake()
        {
            scrollImg = GetComponent<Image>();
            scrollRec = GetComponent<ScrollRect>();

            container = GetComponentInParent<City.QuestionContainer>();
        }
        private void OnEnable()
        {
            SimpleDraggable.OnDragEvent += StopScrolling;
            SimpleDraggable.OnDropEvent += ResumeScrolling;

            container.OnAnswer += DesactivateAnswers;
            container.OnAnswersReseted += ActivateAnswers;
            container.OnCancelAnswer += ActivateAnswers;

            isDragging = false;
            // Applies the current count immediately rather than waiting for the first LateUpdate.
            CheckChildCount(scrollBar.value);
        }
        private void OnDisable()
        {
            SimpleDraggable.OnDragEvent -= StopScrolling;
            SimpleDraggable.OnDropEvent -= ResumeScrolling;

            container.OnAnswer -= DesactivateAnswers;
            container.OnAnswersReseted -= ActivateAnswers;
            container.OnCancelAnswer -= ActivateAnswers;
        }

        void DesactivateAnswers(int[] a)
        {
            answers = content.GetComponentsInChildren<SimpleDraggable>();
            // Only the answers present at submission are locked and remembered.
            foreach (SimpleDraggable s in answers) s.Active = false;
            ToggleBtns(false, true);
        }
        void ActivateAnswers()
        {
            // answers is cached by DesactivateAnswers, so before any submission nothing is
            // re-enabled here.
            if (answers != null) foreach (SimpleDraggable s in answers) s.Active = true;
            ToggleBtns(true, false);
        }

        //utilizado para activar o desactivar el slider
        void ToggleBtns(bool active, bool answer)
        {
            hasAnswered = answer;
            //en caso de ser desactivado, vuelve al priemr elemento
            if (!active) scrollBar.value = 0;
            // Invoke finds its target by name, so renaming SetActiveScrollRec or
            // SetDesactiveScrolBar stops it from running.
            Invoke(active ? "SetActiveScrollRec" : "SetDesactiveScrolBar", 0.1f);
            //active o desactiva las flechas
            if (leftArrow) leftArrow.enabled = active;
            if (rightArrow) rightArrow.enabled = active;
            //active o desactiva las barras
            foreach (Image i in slider) i.enabled = active;
        }
        void SetActiveScrollRec()
        {
            // A drag still in progress keeps scrolling off even after the delayed re-enable.
            scrollRec.enabled = !isDragging;
        }
        void SetDesactiveScrolBar()
        {
            scrollRec.enabled = false;
        }
        void StopScrolling()
        {
            isDragging = true;
            scrollRec.enabled = false;
        }
        void ResumeScrolling()
        {
            isDragging = false;
            scrollRec.enabled = true;
        }
        void LateUpdate()
        {
            CheckChildCount(scrollBar.value);
        }

        void CheckChildCount(float value)
        {
            // After a submission the controls stay as DesactivateAnswers left them.
            if (hasAnswered) return;
            // With four or fewer answers, the controls and scrolling are turned off.
            if (content.GetComponentsInChildren<SimpleDraggable>().Length > 4)
            {
                ToggleBtns(true, false); //lo encendemos para que se pueda mover
                // The arrows hide near the ends: a value of 0.01 hides the left one, and 0.99
                // hides the right one.
                if (leftArrow) leftArrow.enabled = value > 0.02f;
                if (rightArrow) rightArrow.enabled = value < 0.98f;
            }
            else ToggleBtns(false, false);
        }
    }
}
