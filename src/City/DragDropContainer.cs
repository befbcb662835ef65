/*
 * Wraps a question popup around a child QuestionContainer. It closes the popup, locks its buttons
 * and, when the answer is complete, submits it. The lighthouse variant animates itself away and
 * reports the outcome through a static event instead of hiding the UIManager popup. SetOpen
 * registers the close with ExitController, and only the lighthouse path unregisters it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace City
{
    public class DragDropContainer : MonoBehaviour
    {
        [SerializeField]
        private bool isFaroDragAndDrop;
        [SerializeField]
        private UnityEngine.UI.Button sendBtn;
        [SerializeField]
        private UnityEngine.UI.Button cancelBtn;
        [SerializeField]
        private UnityEngine.UI.Button closeBtn;
        private float sendBtnInitX;

        private QuestionContainer container;
        private UIManager uIManager;

        public static Action<bool> OnAnsweringLighthouse;
        
        private void Awake()
        {
                container = GetComponentInChildren<QuestionContainer>();
                // If no object carries the "Canvas City" tag, the resulting exception is swallowed
                // and uIManager stays null.
                try
                {
                    uIManager = GameObject.FindGameObjectWithTag("Canvas City").GetComponent<UIManager>();
                }
                catch (Exception e) { }
        }
    
        public void CloseQuestionContainer(bool isCompleted)
        {
            container.UnSetUI();
            if (sendBtn) sendBtn.interactable = false;
            if (cancelBtn) cancelBtn.interactable = false;
            if (closeBtn && !isFaroDragAndDrop) closeBtn.interactable = false;
            
            if (isFaroDragAndDrop)
            {
                OnAnsweringLighthouse?.Invoke(isCompleted);
                ExitController.RemoveAction(CloseQuestionContainer);
                // Resets the scale before tweening it to zero over 0.2 seconds, then deactivates
                // the object.
                transform.localScale = Vector3.one;
                LeanTween.scale(gameObject, Vector3.zero, .2f).setOnComplete(() => { gameObject.SetActive(false); });
            }
            else uIManager.HidePopUp();
                        
            // Send runs after UnSetUI in the same call. Unity defers Destroy to the end of the
            // frame, so the option objects that Send reads are still in place.
            if(isCompleted){
                Send();
            } 
        }
        public void Send()
        {
            // On mobile the lighthouse variant sends with no success callback, so no reward popup
            // opens. Every other case opens QuestionRewardPopup once the save succeeds.
            if (Application.isMobilePlatform)
            {

                if (isFaroDragAndDrop) container.Send(false);
                else container.Send(false, GetAward);
            }
            else
            {
                container.Send(false, GetAward);
            }

        }
        /// <summary>
        /// Parameterless form for ExitController, which treats the exit as an uncompleted close.
        /// </summary>
        private void CloseQuestionContainer()
        {
            CloseQuestionContainer(false);
        }
        public void SetOpen()
        {
            ExitController.AddAction(CloseQuestionContainer);
        }
        public void CloseOneQuestion()
        {
            uIManager.HidePopUp();
        }

        public void GetAward()
        {
            QuestionRewardPopup._Instance.Open();
        }
    }
}
