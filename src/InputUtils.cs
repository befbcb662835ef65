/*
 * Returns a 2D movement direction, either from the Horizontal and Vertical input axes or from an
 * on-screen Joystick found in the scene or instantiated from a Resources prefab.
 */
using UnityEngine;

public static class InputUtils
{

    private const string JOYSTICK_PREFAB_PATH = "Input/Joystick";
    private static Joystick _CurrentJoystick { get; set; }

    private static Vector2 _PCDirection
    {
        // GetAxisRaw gives unsmoothed values, each in -1..1.
        get => new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
    }
    public enum PlatformOverride
    {
        DontOverride,
        PC,
        Mobile,

    };
    public static Vector2 GetDirection(PlatformOverride platform=PlatformOverride.DontOverride)
    {
        switch (platform)
        {
            // Only Mobile reads the joystick; DontOverride and any other value use the axes.
            case PlatformOverride.DontOverride:
                return _PCDirection;
            case PlatformOverride.PC:
                return _PCDirection;
            case PlatformOverride.Mobile:
                return GetJoystick().Direction;

            default:
                return _PCDirection;
        }
    }

    static private Joystick GetJoystick()
    {
        if (_CurrentJoystick == null)
        {
            var joystick = UnityEngine.Object.FindObjectOfType<Joystick>();
            if (joystick != null)
            {
                // A joystick found in the scene is returned without being cached, so each Mobile
                // call searches again until one has to be instantiated.
                return joystick;
            }
            joystick = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(JOYSTICK_PREFAB_PATH)).GetComponent<Joystick>();
            _CurrentJoystick = joystick;
        }
        return _CurrentJoystick;
    }
}
