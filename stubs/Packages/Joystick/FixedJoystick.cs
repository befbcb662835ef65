// Stand-in for FixedJoystick (Joystick Pack): a stick that stays where it is placed.
/// <summary>Stick fixed in place; ResetPosition releases it.</summary>
public class FixedJoystick : Joystick
{
    /// <summary>Recenters the stick and zeroes its input.</summary>
    public void ResetPosition()
    {
        OnPointerUp(null);
    }
}
