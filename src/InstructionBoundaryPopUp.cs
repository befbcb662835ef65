/*
 * Trigger volume that shows an out-of-boundary pop-up when the player walks in. Awake finds the
 * pop-up under the canvas tagged "Canvas City". On entry the pop-up appears, an alarm plays and
 * OnUnactiveMovement is raised for subscribers. A flag blocks repeat firing until the player
 * leaves.
 */
using System;
using UnityEngine;

public class InstructionBoundaryPopUp : MonoBehaviour, ICharacterSuscribe
{
    private Tutorial.UIManagerTutorial uiManagertutorial;
    private RectTransform tutorialOutOfBoundary;
    
    public Action OnActiveMovement { get; set; }

    public Action OnUnactiveMovement { get; set; }

    private bool isEnterOnTrigger;

    private void Awake()
    {
        uiManagertutorial = GameObject.FindGameObjectWithTag("Canvas City").GetComponent<Tutorial.UIManagerTutorial>();
        tutorialOutOfBoundary = TransformUtils.Q<RectTransform>(uiManagertutorial.transform, "InstructionPopUpOutOfBoundary");
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && !isEnterOnTrigger)
        {
            // The outer panel snaps to full scale at once, while its first child animates to full
            // scale over 0.25 s.
            tutorialOutOfBoundary.localScale = Vector3.one;
            FModHandler.Play("event:/UserInteface/BoundaryAlarm");
            tutorialOutOfBoundary.GetChild(0).transform.LeanScale(Vector3.one, 0.25f).setEaseInExpo();
            OnUnactiveMovement?.Invoke();
            City.ExitController.AddNone();
            isEnterOnTrigger = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            isEnterOnTrigger = false;
        }
    }
}
