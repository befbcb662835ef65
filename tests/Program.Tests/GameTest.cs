using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Each test gets a fresh engine, a fresh REST server stand-in on a free loopback port that Rest points at,
    /// and its own persistent data folder (PlayerPrefs and local saves).
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly GameServer.Server Server = new GameServer.Server();

        protected GameTest()
        {
            Server.Start();
            LoginScene.Prepare(Server.BaseUrl);
            // Each test is a new run of the game: statics outlive the engine's reset.
            Money.minigameMoney = null;
            Loading.isPlaying = false;
            UnityEngine.Random.InitState(1);
            SetStatic(typeof(Banner), "IsOpen", false);
            SetStatic(typeof(YesNoPopUp), "IsOpen", false);
            SetStatic(typeof(City.QuestionRewardPopup), "_IsOpen", false);
            SetStatic(typeof(City.PauseUIModule), "IsOpen", false);
            ((System.Collections.IList)typeof(City.ExitController).GetField("pauseActions", Flags).GetValue(null)).Clear();
            typeof(TurnOffPanelsModule).GetField("OnExecuted", Flags).SetValue(null, null);
            DevourerFight.LighthouseTutorial.OnUnfillBar = null;
            Dragger.OnCheckDrop = null;
            Tubing.TubingGameManager.OnStartingGame = null;
            Flappy.Obstacle.OnTouched = null;
            GameData.Unload();
            typeof(GameData).GetField("loading", Flags).SetValue(null, false);
            typeof(GameData).GetField("loadFailed", Flags).SetValue(null, false);
            Application.StandInPersistentDataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            StandIn.Reset();
            Server.Dispose();
        }

        const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;

        static void SetStatic(Type type, string property, object value) => type.GetProperty(property, Flags).SetValue(null, value);

        protected static bool Until(Func<bool> condition, float seconds = 10f) => StandIn.RunUntil(condition, seconds);

        /// <summary>
        /// Logs in through the login scene as a player would and returns the scene once the play panel shows.
        /// </summary>
        protected LoginScene SignIn(string email = "player@example.com", string password = "secret123")
        {
            var scene = LoginScene.Build();
            scene.Email.text = email;
            scene.Password.text = password;
            scene.LogInButton.StandInClick();
            Assert.True(Until(() => scene.PanelPlay.gameObject.activeSelf), "log-in did not finish");
            return scene;
        }

        /// <summary>
        /// Logs in a player with a saved name and loads the game data and the personalization, as Play does.
        /// </summary>
        protected void SignInWithGameData()
        {
            Server.FindAccount("player@example.com").Personalization = "{\"name\":\"Player#1001\",\"sex\":0}";
            var scene = SignIn();
            bool personalized = false;
            scene.LogIn.CheckPersonalization(scene.PlayButton, value => personalized = value);
            Assert.True(Until(() => personalized));
        }

        /// <summary>Builds an inactive object with the component, sets its fields, then activates it.</summary>
        protected static T Make<T>(string name, Transform parent = null, params (string, object)[] fields) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            if (parent != null)
            {
                go.transform.SetParent(parent);
            }

            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                LoginScene.Set(component, field, value);
            }

            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// Loads the game data and waits for it, as the scenes after log-in do.
        /// </summary>
        protected static void LoadGameData()
        {
            bool loaded = false;
            GameData.Load(() => loaded = true);
            Assert.True(Until(() => loaded));
        }

        /// <summary>
        /// Presses and releases a key over two frames.
        /// </summary>
        protected static void Press(KeyCode key)
        {
            StandIn.SetKey(key, true);
            StandIn.Frame();
            StandIn.SetKey(key, false);
            StandIn.Frame();
        }

        /// <summary>
        /// Reads a private serialized field, declared in the object's class or a base class.
        /// </summary>
        protected static T Field<T>(object target, string name)
        {
            for (var type = target.GetType(); ; type = type.BaseType)
            {
                var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
            }
        }

        protected static string BannerText()
        {
            var banner = Banner._Instance;
            foreach (var field in new[] { "messageTxtLittle", "messageTxtBig", "messageTxtPC" })
            {
                var text = Field<TMPro.TMP_Text>(banner, field);
                if (!string.IsNullOrEmpty(text.text) && text.transform.parent.localScale.x > 0f)
                {
                    return text.text;
                }
            }

            return null;
        }

        protected static string Message(string sequence, int index = 0) =>
            Banners.BannerContainer._Instance.GetBanner(sequence).banners[index].msg;
    }
}
