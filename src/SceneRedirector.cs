/*
 * Asset that maps each destination to a scene name, splash sprite and screen orientation set in
 * the inspector, and opens it through a Loading prefab. The asset is loaded lazily from Resources
 * as "Scene Redirector" and cached. Each route instantiates the "Prefabs/Loading" resource and
 * passes its Loading component the three values for that destination.
 */
using UnityEngine;
using Attributes;

[CreateAssetMenu(fileName = "Scene Redirector", menuName = "Scriptable Objects/Scene Redirector", order = 1)]
public class SceneRedirector : ScriptableObject
{
    [Title("Information", order = 0)]
    [Subtitle("Scenes", 0, order = 1)]
    [Indent(1, order = 1), SerializeField] private string login;
    [Indent(2, order = 1), SerializeField] private Sprite loginSplash;
    [Indent(2, order = 1), SerializeField] private ScreenOrientation loginOrientation;
    [Indent(1, order = 2), SerializeField] private string personalization;
    [Indent(2, order = 3), SerializeField] private Sprite personalizationSplash;
    [Indent(2, order = 4), SerializeField] private ScreenOrientation personalizationOrientation;
    [Indent(1, order = 5), SerializeField] private string tutorial;
    [Indent(2, order = 6), SerializeField] private Sprite tutorialSplash;
    [Indent(2, order = 7), SerializeField] private ScreenOrientation tutorialOrientation;
    [Indent(1, order = 5), SerializeField] private string ulumina1;
    [Indent(2, order = 6), SerializeField] private Sprite ulumina1Splash;
    [Indent(2, order = 7), SerializeField] private ScreenOrientation ulumina1Orientation;
    [Subtitle("Mini Games", 0, order = 8)]
    [Indent(1, order = 9), SerializeField] private string conduction;
    [Indent(2, order = 10), SerializeField] private Sprite conductionSplash;
    [Indent(2, order = 11), SerializeField] private ScreenOrientation conductionOrientation;
    [Indent(1, order = 12), SerializeField] private string towerBlox;
    [Indent(2, order = 13), SerializeField] private Sprite towerBloxSplash;
    [Indent(2, order = 14), SerializeField] private ScreenOrientation towerBloxOrientation;
    [Indent(1, order = 15), SerializeField] private string urbanKeeper;
    [Indent(2, order = 16), SerializeField] private Sprite urbanKeeperSplash;
    [Indent(2, order = 17), SerializeField] private ScreenOrientation urbanKeeperOrientation;
    [Indent(1, order = 18), SerializeField] private string pets;
    [Indent(2, order = 19), SerializeField] private Sprite petsSplash;
    [Indent(2, order = 20), SerializeField] private ScreenOrientation petsOriention;
    [Indent(1, order = 21), SerializeField] private string hideNSeek;
    [Indent(2, order = 22), SerializeField] private Sprite hideNSeekSplash;
    [Indent(2, order = 23), SerializeField] private ScreenOrientation hideNSeekOriention;

    private static SceneRedirector instance;
    public static SceneRedirector _Instance
    {
        get
        {
            if (instance == null)
            {
                // This stays null if no asset of that name is under a Resources folder; every
                // route then fails when called on the null instance.
                instance = Resources.Load<SceneRedirector>("Scene Redirector");
            }
            return instance;
        }
    }

    public void ToLogIn()
    {
        // Every route follows this pattern. A fresh copy of the Loading prefab is made per call
        // and given the scene name, splash and orientation for that destination.
        Instantiate(Resources.Load<GameObject>("Prefabs/Loading")).GetComponent<Loading>().Load(login, loginSplash, loginOrientation );
    }

    public void ToPersonalization()
    {
        Instantiate(Resources.Load<GameObject>("Prefabs/Loading")).GetComponent<Loading>().Load(personalization, personalizationSplash, personalizationOrientation);
    }

    public void ToTutorial()
    {
        Instantiate(Resources.Load<GameObject>("Prefabs/Loading")).GetComponent<Loading>().Load(tutorial, tutorialSplash, tutorialOrientation);
    }

    public void ToUlumina1()
    {
        Instantiate(Resources.Load<GameObject>("Prefabs/Loading")).GetComponent<Loading>().Load(ulumina1, ulumina1Splash, ulumina1Orientation);
    }

    public void ToUlumina1Android()
    {
        // The scene name here is fixed as "Ulumina Android-PC" rather than taken from the ulumina1
        // field, while the ulumina1 splash and orientation are still reused.
        Instantiate(Resources.Load<GameObject>("Prefabs/Loading")).GetComponent<Loading>().Load("Ulumina Android-PC", ulumina1Splash, ulumina1Orientation);
    }

    public void ToConduction()
    {
        // The three mini-game routes pass pauseBeforeStart: true; the other routes leave it at its
        // default.
        Instantiate(Resources.Load<GameObject>("Prefabs/Loading")).GetComponent<Loading>().Load(conduction, conductionSplash, conductionOrientation, pauseBeforeStart: true);
    }

    public void ToTowerBlox()
    {
        Instantiate(Resources.Load<GameObject>("Prefabs/Loading")).GetComponent<Loading>().Load(towerBlox, towerBloxSplash, towerBloxOrientation, pauseBeforeStart: true);
    }

    public void ToUrbanKeeper()
    {
        Instantiate(Resources.Load<GameObject>("Prefabs/Loading")).GetComponent<Loading>().Load(urbanKeeper, urbanKeeperSplash, urbanKeeperOrientation, pauseBeforeStart: true);
    }

    public void ToPets()
    {
        // Pets and hide-and-seek sit under the Mini Games heading in the inspector, yet they load
        // without pauseBeforeStart, like the main scenes.
        Instantiate(Resources.Load<GameObject>("Prefabs/Loading")).GetComponent<Loading>().Load(pets, petsSplash, petsOriention);
    }

    public void ToHideNSeek()
    {
        Instantiate(Resources.Load<GameObject>("Prefabs/Loading")).GetComponent<Loading>().Load(hideNSeek, hideNSeekSplash, hideNSeekOriention);
    }
}
