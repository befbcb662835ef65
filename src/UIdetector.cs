using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Class responsible to play the sound of the click when selecting a button.
/// As well as set the selectable object like a null value.
/// </summary>
public class UIdetector : MonoBehaviour
{
    /// <summary>
    /// Method that is responsible for detecting if the object has already been selected and
    /// stablishing it in a null value and be able to call again the click sound.
    /// </summary>
    private void Update()
    {
        // Clearing the selection right away lets the next click on the same object select it and
        // play the sound again.
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            FModHandler.Play("event:/UserInteface/Click");
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
