/*
 * Handles the log-in screen: CheckAccount checks the credentials and creates the session holder
 * with its token, and Play then asks CheckPersonalization whether the player already has a
 * personalization. If so it loads inventories, money and pet data and redirects to the tutorial or
 * main scene; if not it saves a default pet and redirects to personalization. With local saving
 * the server is skipped and a file check decides. Each failure callback passes its error text to
 * ErrorReceiver.
 */
using System;
using System.IO;
using System.Net;
using Attributes;
using Banners;
using Craft;
using Login;
using Newtonsoft.Json;
using Personalization;
using Personalization.Pet;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class LogIn : MonoBehaviour
{
    [Title("Information", order = 0)] [Subtitle("User", 0, order = 1)] [Indent(1, order = 2)] [SerializeField]
    private TMP_InputField emailField;

    [Indent(1, order = 3)] [SerializeField] private TMP_InputField passwordField;

    [Space(order = 4)] [SerializeField] private GameObject blocker;

    [Space(order = 5)] [Title("Panel ingreso")] [SerializeField]
    private RectTransform panelPlay;

    [SerializeField] private RectTransform panelIngreso;

    private Login.UIManager uiManager;

    public string _EmailField
    {
        get => emailField.text;
        set => emailField.text = value;
    }

    public string _PasswordField
    {
        get => passwordField.text;
        set => passwordField.text = value;
    }

    private void Awake()
    {
        uiManager = gameObject.GetComponent<Login.UIManager>();

        // The start transition material is reset whenever this screen wakes, so a later transition
        // begins from these values.
        Resources.Load<Material>("Materials/Transitions/Circle Transition For Start").SetFloat("_Radius", 1f);
        Resources.Load<Material>("Materials/Transitions/Circle Transition For Start").SetFloat("_Alpha", 1f);
    }

    /// <summary>
    /// In web mode this must be called from a button click, since it disables the currently
    /// selected button until a reply arrives.
    /// </summary>
    public void CheckAccount()
    {
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local)
        {
            // Local saving needs no token, so an empty session holder is created and the play
            // panel shown at once.
            new GameObject("Log Configuration", typeof(LogConfiguration)).GetComponent<LogConfiguration>();
            panelIngreso.gameObject.SetActive(false);
            panelPlay.gameObject.SetActive(true);
        }
        else
        {
            var button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
            button.interactable = false;
            blocker.SetActive(true);
            // JsonConvert.ToString quotes and escapes each field, so quotes or backslashes typed
            // by the user keep the JSON body valid.
            Rest._Instance.POST("login",
                "{\"user\":" + JsonConvert.ToString(emailField.text) + ",\"password\":" + JsonConvert.ToString(passwordField.text) + "}", delegate(object obj)
                {
                    var response = Rest.ToDicitionary((string)obj);
                    // A reply without a body counts as a failed log-in: the button and blocker are
                    // restored and an error banner shown.
                    if (!response.ContainsKey("body"))
                    {
                        Debug.Log("Check Account Error: data received does not have a body");
                        button.interactable = true;
                        blocker.SetActive(false);
                        BannerContainer._Instance.StartSequence("Log In Error");
                    }
                    else
                    {
                        // Cached game data is dropped and any existing session holder, found by
                        // its object name, is destroyed before a new one is made.
                        GameData.Unload();
                        var gameObject = GameObject.Find("Log Configuration");
                        if (gameObject != null)
                        {
                            Destroy(gameObject);
                        }

                        // The body is a JSON string inside the reply, so it is parsed again for
                        // the token; setting it also schedules the token refresh.
                        new GameObject("Log Configuration", typeof(LogConfiguration)).GetComponent<LogConfiguration>().Ptoken =
                            Rest.ToDicitionary(response["body"])["Token"];
                        panelIngreso.gameObject.SetActive(false);
                        uiManager.RememberAcount();
                        panelPlay.gameObject.SetActive(true);
                        blocker.SetActive(false);
                    }
                }, delegate(object obj)
                {
                    // Transport failures restore the button and blocker before the banner is
                    // shown.
                    Debug.Log("CheckAccount Error: " + (string)obj);
                    button.interactable = true;
                    blocker.SetActive(false);
                    ErrorReceiver.ViewError((string)obj);
                }, null, 5, true);
        }
    }

    public void CreateAccount()
    {
        // Both account links open externally through the platform's URL handler.
        Application.OpenURL("https://portal.example/registro");
    }

    public void ForgotPassword()
    {
        Application.OpenURL("https://portal.example/forgot-password");
    }

    /// <summary>
    /// On success the button stays disabled and the blocker shown, since the screen is left through
    /// a scene redirect.
    /// </summary>
    public void Play()
    {
        var button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        button.interactable = false;
        blocker.SetActive(true);
        CheckPersonalization(button, delegate(bool value)
        {
            if (value)
            {
                // Personalization inventory, craft inventory and money load one after another,
                // each inside the previous one's completion callback, before pet data is
                // requested.
                Personalization.Inventory.GetInventory(false, false).Load(delegate
                {
                    Craft.Inventory.GetInventory(false).Load(delegate
                    {
                        Money.Pinstance.Load(delegate
                        {
                            WebHeaderCollection headers = new WebHeaderCollection();
                            headers.Add("access-token:" + LogConfiguration.instance.Ptoken);
                            // The reply to this request replaces the pet data held by
                            // LogConfiguration.
                            Rest._Instance.GET("PetsInventory",
                                delegate(object obj)
                                {
                                    var response = Rest.ToDicitionary((string)obj);
                                    // An empty body means no pet data is stored yet, so a default
                                    // with pet "none", every pet flag "false" and every item
                                    // "None" is created and saved.
                                    if (response["body"] == "{}")
                                    {
                                        LogConfiguration.instance._Pet = new Personalization.Pet.Personalization
                                        {
                                            pet = "none",
                                            cat = "false",
                                            catItem = "None",
                                            dog = "false",
                                            dogItem = "None",
                                            bird = "false",
                                            birdItem = "None",
                                            octopus = "false",
                                            octopusItem = "None",
                                            items = new string[1] { "None" }
                                        };
                                        WebHeaderCollection saveHeaders = new WebHeaderCollection();
                                        saveHeaders.Add("access-token:" + LogConfiguration.instance.Ptoken);
                                        headers = saveHeaders;
                                        // The save's outcome is only logged, with a failure also
                                        // raising a banner; nothing below waits for it.
                                        Rest._Instance.POST("PetsInventory",
                                            JsonConvert.SerializeObject(LogConfiguration.instance._Pet),
                                            delegate
                                            {
                                                Debug.Log("Save Pet: 200");
                                            }, delegate(object obj2)
                                            {
                                                Debug.Log("Save Pet fail: " + (string)obj2);
                                                ErrorReceiver.ViewError((string)obj2);
                                            }, headers, 5, true);
                                    }
                                    else
                                    {
                                        // The body is parsed again into a dictionary whose keys
                                        // map directly onto the pet fields.
                                        var petData = Rest.ToDicitionary(response["body"]);
                                        LogConfiguration.instance._Pet = new Personalization.Pet.Personalization
                                        {
                                            pet = petData["pet"],
                                            cat = petData["cat"],
                                            catItem = petData["catItem"],
                                            dog = petData["dog"],
                                            dogItem = petData["dogItem"],
                                            bird = petData["bird"],
                                            birdItem = petData["birdItem"],
                                            octopus = petData["octopus"],
                                            octopusItem = petData["octopusItem"],
                                            items = Rest.ToList(petData["items"]).ToArray()
                                        };
                                        // Double quotes are stripped from each item, so an entry
                                        // read as "hat" with its quotes becomes hat.
                                        for (int i = 0; i < LogConfiguration.instance._Pet.items.Length; i++)
                                        {
                                            LogConfiguration.instance._Pet.items[i] = LogConfiguration.instance._Pet.items[i].Replace("\"", "");
                                        }
                                    }
                                }, delegate(object obj)
                                {
                                    Debug.Log("Load Pet fail: " + (string)obj);
                                    ErrorReceiver.ViewError((string)obj);
                                }, headers, 5, null, true);
                            // These lines run right after the pet request is sent, not in its
                            // callback, so the redirect starts without waiting for pet data.
                            uiManager.RememberAcount();
                            // A false _Tutorial flag sends the player to the tutorial; a true one
                            // goes to the ToUlumina1 scene.
                            if (!GameData.Current._Tutorial)
                            {
                                Resources.Load<SceneRedirector>("Scene Redirector").ToTutorial();
                            }
                            else
                            {
                                Resources.Load<SceneRedirector>("Scene Redirector").ToUlumina1();
                            }
                        });
                    });
                });
            }
            else
            {
                // With no personalization a default pet is saved, and the personalization scene
                // opens only after that save succeeds; on failure the button and blocker are
                // restored.
                uiManager.RememberAcount();
                LogConfiguration.instance._Pet = new Personalization.Pet.Personalization
                {
                    pet = "none",
                    cat = "false",
                    catItem = "None",
                    dog = "false",
                    dogItem = "None",
                    bird = "false",
                    birdItem = "None",
                    octopus = "false",
                    octopusItem = "None",
                    items = new string[1] { "None" }
                };
                WebHeaderCollection requestHeaders = new WebHeaderCollection();
                requestHeaders.Add("access-token:" + LogConfiguration.instance.Ptoken);
                WebHeaderCollection saveHeaders = requestHeaders;
                Rest._Instance.POST("PetsInventory", JsonConvert.SerializeObject(LogConfiguration.instance._Pet),
                    delegate
                    {
                        Resources.Load<SceneRedirector>("Scene Redirector").ToPersonalization();
                    }, delegate(object obj2)
                    {
                        button.interactable = true;
                        blocker.SetActive(false);
                        ErrorReceiver.ViewError((string)obj2);
                    }, saveHeaders, 5, true);
            }
        });
    }

    /// <summary>
    /// toScene may be called asynchronously after web requests finish, and the button is only
    /// touched when the personalization request fails.
    /// </summary>
    public void CheckPersonalization(Button button, Action<bool> toScene)
    {
        var configuration = Resources.Load<Configuration>("Configuration");
        if (configuration.Psave == Configuration.Save.local)
        {
            // Locally, the presence of the personalization file in persistent data alone decides
            // the answer.
            toScene(File.Exists(Application.persistentDataPath + "/Ulumina Personalization.json"));
            return;
        }

        GameData.Load(delegate
        {
            WebHeaderCollection headers = new WebHeaderCollection();
            headers.Add("access-token:" + LogConfiguration.instance.Ptoken);
            Rest._Instance.GET("Personalization", delegate(object obj)
            {
                var receivedData = Rest.ToDicitionary((string)obj);
                // An empty body falls back to the personalizationEnded flag from the game data
                // loaded above.
                if (receivedData["body"] == "{}")
                {
                    if (GameData.Current.personalizationEnded)
                    {
                        toScene(true);
                    }
                    else
                    {
                        toScene(false);
                    }
                }
                else
                {
                    try
                    {
                        // A body that JsonUtility cannot parse throws and is treated as no
                        // personalization.
                        LogConfiguration.instance.Ppersonalization =
                            JsonUtility.FromJson<Personalization.Personalization>(receivedData["body"]);
                        // A name without a '#' part gets one from the server: "Player" splits into
                        // one piece and triggers the hash request, "Player#12" into two and does
                        // not.
                        if (LogConfiguration.instance.Ppersonalization.name.Split('#').Length < 2)
                        {
                            WebHeaderCollection hashHeaders = new WebHeaderCollection();
                            hashHeaders.Add("access-token:" + LogConfiguration.instance.Ptoken);
                            headers = hashHeaders;
                            Rest._Instance.POST("hash", null,
                                delegate(object nestedObj)
                                {
                                    // The hash reply's body is parsed again and its name field
                                    // replaces the stored name.
                                    receivedData = Rest.ToDicitionary((string)nestedObj);
                                    LogConfiguration.instance.Ppersonalization.name =
                                        Rest.ToDicitionary(receivedData["body"])["name"];
                                }, delegate(object nestedObj) { ErrorReceiver.ViewError((string)nestedObj); }, headers, 5, true);
                        }

                        // toScene(true) is called without waiting for the hash reply, which
                        // updates the name later.
                        toScene(true);
                    }
                    catch (Exception)
                    {
                        toScene(false);
                    }
                }
            }, delegate(object obj)
            {
                // On a failed personalization request toScene is never called; only the button and
                // blocker are restored.
                button.interactable = true;
                blocker.SetActive(false);
                ErrorReceiver.ViewError((string)obj);
            }, headers, 5, null, true);
        });
    }

    public void Exit()
    {
        // Leaving goes straight back to the log-in scene.
        LogOut.Disconnect();
    }
}
