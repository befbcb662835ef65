/*
 * Dims the screen for popups by tweening a full-screen panel's color between a focus color and a
 * defocus color, while hiding or restoring a list of HUD objects. UIManager calls FocusUI when
 * showing a popup and UnFocusUI when hiding it. Unfocusing also raises the static OnUnfocusedUI
 * event and asks the UIManager on the same object to refresh money. The static instance points at
 * the last FocusObjectUI to wake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Attributes;
using City;
using FMODUnity;

namespace City
{
    // SOLID: Con este script no se cumple el SINGLE RESPONSABILITY PRINCIPLE (SRP), porque tiene dos responsabilidades principales. Son la
    // manipulación del UIFocus y la manipulación del botón de retorno.
    public class FocusObjectUI : MonoBehaviour
    {
        /// <summary>
        /// True only once the panel's color equals focusColor, so it reads false while the focus
        /// tween is still running.
        /// </summary>
        public bool _IsFocused { get { return focusPanel.color == focusColor; } }

        [Foldout("Focused information")]
        [SerializeField] private Image focusPanel;
        [Foldout("Focused information")]
        [SerializeField] private Color focusColor;
        [Foldout("Focused information")]
        [SerializeField] private Color defocusColor;
        [Foldout("Focused information")]
        [SerializeField] private float popUpAnimationTime;

        [SerializeField] private List<GameObject> obejctsToControl = new List<GameObject>();

        public static Action OnUnfocusedUI = null;

        public static FocusObjectUI instance = null;
        private UIManager uiManager;


        private void Awake()
        {
            FocusObjectUI.instance = this;

            this.uiManager = GetComponent<UIManager>();

            // Off mobile, the Fixed Joystick object is dropped from the list so that focusing
            // never shows or hides it.
            if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                for(int index = 0; index < this.obejctsToControl.Count; index++)
                {
                    if(this.obejctsToControl[index].name == "Fixed Joystick")
                    {
                        this.obejctsToControl.Remove(this.obejctsToControl[index]);
                    }
                }
            }
        }


        public void FocusUI(bool activeBackGround)
        {
            // A false flag makes the call a no-op, so each caller can skip dimming for its popup.
            if (activeBackGround == false)
                return;

            foreach (GameObject objectToControl in this.obejctsToControl)
            {
                objectToControl.SetActive(false);
            }

            // Cancels any running tween on the panel first, so an earlier focus or unfocus cannot
            // finish after this one. Ignoring time scale keeps the fade moving while the game is
            // paused.
            LeanTween.cancel(focusPanel.transform as RectTransform);
            LeanTween.color(focusPanel.transform as RectTransform, this.focusColor, this.popUpAnimationTime).setIgnoreTimeScale(true);
        }
        public void UnFocusUI(bool unactiveBackground, bool updateMoney = true)
        {
            if (unactiveBackground == false)
                return;

            foreach (GameObject objectToControl in this.obejctsToControl)
            {
                objectToControl.SetActive(true);
            }

            LeanTween.cancel(focusPanel.transform as RectTransform);
            LeanTween.color(focusPanel.transform as RectTransform, this.defocusColor, this.popUpAnimationTime).setIgnoreTimeScale(true);
            // Listeners run after the HUD objects are visible again.
            OnUnfocusedUI?.Invoke();

            if(updateMoney && this.uiManager != null)
            {
                this.uiManager.UpdateMoney();
            }
        }

        public static void FocusUIPause()
        {
            // Relies on UIManager.Awake having set pauseGroup; before that, the field is null.
            UIManager.pauseGroup.gameObject.SetActive(false);
        }
        public static void UnFocusUIPause()
        {
            UIManager.pauseGroup.gameObject.SetActive(true);
        }
    }
}
