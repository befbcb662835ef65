/*
 * Shared open and close logic for the UI modules. A panel counts as closed only at exactly zero
 * scale: opening activates it and tweens to full scale, closing tweens back to zero, and the
 * finished tween calls OutOpenObject or OutCloseObject. Those base handlers add or remove the
 * parameterless ToggleObject with ExitController, so the exit path can close whichever panel is
 * open.
 */
using UnityEngine;
using System;

namespace City
{
    public abstract class ToggleGeneral
    {
        private const float TIMEEFFECT = .2f;
        private FocusObjectUI focusObjectUI;
        private UIManager uiManager;
        public static Action OnToggleOpen;
        public ToggleGeneral(FocusObjectUI _focusObject, UIManager _uiManager)
        {
            focusObjectUI = _focusObject;
            uiManager = _uiManager;
        }
        public virtual void ToggleObject(RectTransform panelToToggle, bool ignoreTimeScale, bool activeBackground = true, bool unactiveBackground = true)
        {
            // Any nonzero scale, including a panel caught mid-tween, is treated as open, so the
            // call closes it.
            if (panelToToggle.localScale == Vector3.zero)
            {
                // A static hook raised before every opening, shared by all modules.
                OnToggleOpen?.Invoke();
                panelToToggle.gameObject.SetActive(true);
                panelToToggle.LeanScale(Vector3.one, TIMEEFFECT).
                    setEaseInExpo().
                    setOnComplete(OutOpenObject).
                    setIgnoreTimeScale(ignoreTimeScale);
                if (focusObjectUI)
                {
                    focusObjectUI.FocusUI(activeBackground);
                }

            }
            else
            {
                panelToToggle.LeanScale(Vector3.zero, TIMEEFFECT).
                    setEaseInExpo().
                    setOnComplete(() =>
                    {
                        OutCloseObject();
                    }).
                    setIgnoreTimeScale(ignoreTimeScale);
                if (focusObjectUI)
                {
                    focusObjectUI.UnFocusUI(unactiveBackground);
                }
            }
        }
        public abstract void ToggleObject();
        public virtual void OutOpenObject()
        {
            ExitController.AddAction(ToggleObject);
        }
        public virtual void OutCloseObject()
        {
            ExitController.RemoveAction(ToggleObject);
        }
    }
}
