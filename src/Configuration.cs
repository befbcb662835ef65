/*
 * ScriptableObject asset holding the save mode (local or web) and a static screen orientation. The
 * asset is fetched lazily from Resources under "Configuration" and cached in a static field.
 * Setting the orientation property also applies it to the device screen, but only on Android and
 * iPhone players.
 */
using UnityEngine;
using Attributes;

[CreateAssetMenu(fileName = "Configuration", menuName = "Scriptable Objects/Configuration", order = 1)]
public class Configuration : ScriptableObject
{
    [Title("Information")]
    [SerializeField] private Save save = Save.local;

    public enum Save
    {
        local,
        web
    }

    private static ScreenOrientation screenOrientation = ScreenOrientation.LandscapeLeft;
    public static ScreenOrientation PscreenOrientation
    {
        get => screenOrientation; 
        // The static value is stored on every platform, so the getter returns what was set even on
        // desktop, where the screen itself is left alone.
        set
        {
            screenOrientation = value;
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Screen.orientation = screenOrientation;
            }
        }
    }

    public Save Psave { get => save; }

    private static ScreenOrientation pscreenOrientation = ScreenOrientation.LandscapeLeft;

    private static Configuration instance;
    public static Configuration _Instance
    {
        get
        {
            if (instance == null)
            {
                // Resources.Load returns null when no asset of that name exists, so the load is
                // retried on each later access until one is found.
                instance = Resources.Load<Configuration>("Configuration");
            }
            return instance;
        }
    }

    public bool _IsWebSaved => save == Save.web;
}
