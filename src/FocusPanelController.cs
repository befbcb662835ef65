/*
 * Fades a black overlay Image in and out through a static reference, so any code can dim the
 * screen without holding this component. Until Awake has run, or if the object has no Image, every
 * call does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class FocusPanelController : MonoBehaviour
{

    /// <summary>
    /// All static methods use this field, and it is set by the most recent Awake, so with several
    /// instances the last one to wake is the one controlled.
    /// </summary>
    public static Image focusImage;

    #region Monobehaviour Callbacks
    private void Awake()
    {
        focusImage = GetComponent<Image>();

        if(focusImage)
        {
            // Starts fully transparent and ignores clicks, so the overlay is invisible until
            // opened.
            focusImage.color = new Color(0, 0, 0, 0);
            focusImage.raycastTarget = false;
        }         
    }
    #endregion
    #region Own Methods

    public static void CloseFocusPanel()
    {
        if (focusImage)
        {
            // The fade starts from the current alpha, so closing mid-fade continues smoothly.
            // Ignoring time scale keeps the fade running while the game is paused.
            LeanTween.value(focusImage.color.a, 0f, 0.3f).setOnUpdate((float value) => { focusImage.color = new Color(0, 0, 0, value); }).setIgnoreTimeScale(true);
        }
    }
    public static void CloseFocusPanel(bool raycastTarget)
    {
        if (focusImage)
        {
            CloseFocusPanel();
            // raycastTarget changes at once, not when the fade ends.
            focusImage.raycastTarget = raycastTarget;
        }
    }
    public static void OpenFocusPanel()
    {
        if (focusImage)
        {
            // Target alpha is 0.67, a partial dim rather than full black.
            LeanTween.value(focusImage.color.a, 0.67f, 0.3f).setOnUpdate((float value) => { focusImage.color = new Color(0, 0, 0, value); }).setIgnoreTimeScale(true);
        }
    }
    public static void OpenFocusPanel(bool raycastTarget)
    {
        if (focusImage)
        {
            OpenFocusPanel();
            focusImage.raycastTarget = raycastTarget;
        }
    }

    #endregion
}
