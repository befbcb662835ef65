using UnityEngine;
using City;

/// <summary>
/// Class which by its name invokes the method in which the joystick is established at 
/// fixed position.
/// </summary>
public class ReseteableFixedJoystick : FixedJoystick
{
    private void OnEnable() 
    {
        // The stick recenters whenever a toggle, the UI manager or a static banner opens, so input
        // does not stay held behind the UI.
        ToggleGeneral.OnToggleOpen += ResetPosition;  
        UIManager.OnActive += ResetPosition; 
        Banner.OnStaticOpen += ResetPosition;
    }

    /// <summary>
    /// Every subscription is removed in the same set to avoid calls on a disabled stick.
    /// </summary>
    private void OnDisable() 
    {
        ToggleGeneral.OnToggleOpen -= ResetPosition;
        UIManager.OnActive -= ResetPosition; 
        Banner.OnStaticOpen -= ResetPosition;
    }

}
