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

        protected static string BannerText()
        {
            var banner = Banner._Instance;
            foreach (var field in new[] { "messageTxtLittle", "messageTxtBig", "messageTxtPC" })
            {
                var text = (TMPro.TMP_Text)typeof(Banner).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(banner);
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
