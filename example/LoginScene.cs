// The engine's part for the first scene, "0 Log In": builds the objects that scene holds for LogIn and
// Login.UIManager, with the serialized fields a scene would set. Tests use it too.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The login scene's objects: input fields, the log-in and play panels with their buttons, the blocker and the
    /// "remember me" toggle, on one object holding LogIn and Login.UIManager.
    /// </summary>
    public class LoginScene
    {
        public LogIn LogIn;
        public Login.UIManager UIManager;
        public TMP_InputField Email, Password;
        public RectTransform PanelLogIn, PanelPlay;
        public Button LogInButton, PlayButton;
        public GameObject Blocker;
        public Toggle Remember;

        /// <summary>
        /// Points the engine at the shipped resources and Rest at the given server, as the scene's values would.
        /// </summary>
        public static void Prepare(string baseUrl)
        {
            StandIn.ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
            StandIn.Reset("0 Log In");
            GameData.Unload();
            Set(Rest._Instance, "baseURL", baseUrl);
        }

        /// <summary>
        /// Builds the scene's objects inactive, sets their fields, then activates them so Awake runs as on load.
        /// </summary>
        public static LoginScene Build()
        {
            var scene = new LoginScene();
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var root = new GameObject("Log In");
            root.SetActive(false);
            root.transform.SetParent(canvas.transform);
            scene.PanelLogIn = Ui("Panel Ingreso", root.transform);
            scene.PanelPlay = Ui("Panel Play", root.transform);
            scene.PanelPlay.gameObject.SetActive(false);
            scene.Email = Ui("Email", scene.PanelLogIn).gameObject.AddComponent<TMP_InputField>();
            scene.Password = Ui("Password", scene.PanelLogIn).gameObject.AddComponent<TMP_InputField>();
            scene.LogInButton = Ui("Log In Button", scene.PanelLogIn).gameObject.AddComponent<Button>();
            scene.Remember = Ui("Remember", scene.PanelLogIn).gameObject.AddComponent<Toggle>();
            scene.PlayButton = Ui("Play Button", scene.PanelPlay).gameObject.AddComponent<Button>();
            scene.Blocker = Ui("Blocker", root.transform).gameObject;
            scene.Blocker.SetActive(false);
            var background = Ui("Background", root.transform);
            background.gameObject.AddComponent<Image>();
            var content = Ui("Content", background);
            Ui("Logo", content).gameObject.AddComponent<Image>();
            var text = Ui("Press To Continue", root.transform).gameObject.AddComponent<TextMeshProUGUI>();

            scene.LogIn = root.AddComponent<LogIn>();
            Set(scene.LogIn, "emailField", scene.Email);
            Set(scene.LogIn, "passwordField", scene.Password);
            Set(scene.LogIn, "blocker", scene.Blocker);
            Set(scene.LogIn, "panelPlay", scene.PanelPlay);
            Set(scene.LogIn, "panelIngreso", scene.PanelLogIn);
            scene.UIManager = root.AddComponent<Login.UIManager>();
            Set(scene.UIManager, "textPressToContinue", text);
            Set(scene.UIManager, "colorInitial", Color.white);
            Set(scene.UIManager, "colorFinal", Color.black);
            Set(scene.UIManager, "curveChangeColor", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
            Set(scene.UIManager, "parentBackground", background);
            Set(scene.UIManager, "transparentBackground", Resources.Load<Sprite>("Sprites/Splash"));
            Set(scene.UIManager, "parentContent", content);
            Set(scene.UIManager, "rememberToggle", scene.Remember);
            scene.LogInButton.onClick.AddListener(scene.LogIn.CheckAccount);
            scene.PlayButton.onClick.AddListener(scene.LogIn.Play);
            root.SetActive(true);
            return scene;
        }

        static RectTransform Ui(string name, Transform parent)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent);
            return rect;
        }

        /// <summary>
        /// Sets a serialized field as the scene would, private ones included.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }

            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
