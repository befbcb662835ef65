/*
 * Reacts to tutorial initialization by queuing the introduction banner with platform-specific
 * movement text, then plays that banner when the cinematic finishes. The stored index ties the two
 * events together. Only index 0 gets the banner. Movement is enabled when that banner closes, or
 * at once for any other index.
 */
using Banners;
using Cinemachine;
using System;
using UnityEngine;

/// <summary>
/// Class that shows the first instructions banner of the tutorial
/// and enables the player's movement.
/// </summary>
public class UIManagerInstrucctions : MonoBehaviour, ICharacterSuscribe
{
    // Alerts when the introduction banner of the tutorial has finished
    public static Action OnBannerFinishIATutorial;
    private int index;

    // Reference functions of the player controller
    public Action OnActiveMovement { get; set; }
    public Action OnUnactiveMovement { get; set; }

    private void OnEnable()
    {
        TutorialInitializer.OnTutorialInitialized += SetBanner;
        ManagerCinematics.OnFinish += StartSequence;
    }

    private void OnDisable()
    {
        TutorialInitializer.OnTutorialInitialized -= SetBanner;
        ManagerCinematics.OnFinish -= StartSequence;
    }

    private void SetBanner(int index)
    {
        // Kept for StartSequence, which runs later on the cinematic finish event and must know
        // whether a banner was queued.
        this.index = index;

        if (index == 0)
        {
            // Touch platforms get a joystick sprite hint; other platforms get the keyboard keys.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                BannerContainer._Instance.SetMsg("Tutorial Introduction", 1, "Antes de empezar te explicaré un par de cosas. Ven sígueme, te puedes mover usando: <sprite=2>");


            }
            else
            {
                BannerContainer._Instance.SetMsg("Tutorial Introduction", 1, "Te explicaré un par de cosas. \nSígueme, te puedes mover usando las teclas <color=#09ffff>W</color>, <color=#09ffff>A</color>, <color=#09ffff>S</color> y <color=#09ffff>D</color>;\no <color=#09ffff>las flechas</color> del teclado.");

            }



            // When the banner closes, it announces the end of the intro and then hands movement
            // back to the player.
            BannerContainer._Instance.SetOutputMethod("Tutorial Introduction", 1, null, () =>
            {
                OnBannerFinishIATutorial?.Invoke();
                OnActiveMovement?.Invoke();
            });
        }
        else
        {
            OnActiveMovement?.Invoke();
        }

    }

    private void StartSequence()
    {
        if (index == 0)
        {
            BannerContainer._Instance.StartSequence("Tutorial Introduction");
        }
    }
}
