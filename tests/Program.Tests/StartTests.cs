/*
 * Tests of the login scene. Saved credentials must fill the form. A successful log in must show
 * Play and keep the email and a token that is later refreshed. A bad password or a stopped server
 * must show banner messages and leave the scene unchanged. Play must save a default pet and open
 * Personalization, and must allow a retry if that save fails. The account links must open their
 * pages, and the redirector must wipe to a scene and restore its state. Every check relies on the
 * inherited Until, Field, BannerText, Message and SignIn helpers.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs A1–A5: the login screen, logging in, Play, the account links and the scene wipe.
    /// </summary>
    public class StartTests : GameTest
    {
        [Fact]
        public void LoginScreenFillsRememberedAccountAndOpensOnTap()
        {
            // Both prefs are written before Build, and the test then expects the fields already
            // filled and Remember on.
            PlayerPrefs.SetString("email", "player@example.com");
            PlayerPrefs.SetString("password", "secret123");
            var scene = LoginScene.Build();
            Assert.Equal("player@example.com", scene.Email.text);
            Assert.Equal("secret123", scene.Password.text);
            Assert.True(scene.Remember.isOn);

            // The background is fetched before CloseInitialImage so the test can poll, for up to 5
            // seconds, until it deactivates.
            var background = Field<RectTransform>(scene.UIManager, "parentBackground");
            scene.UIManager.CloseInitialImage();
            Assert.True(Until(() => !background.gameObject.activeSelf, 5f));
        }

        [Fact]
        public void LogInKeepsAndRefreshesTheToken()
        {
            var scene = LoginScene.Build();
            // With Remember on, the email is expected to be stored in PlayerPrefs after a
            // successful log in.
            scene.Remember.isOn = true;
            scene.Email.text = "player@example.com";
            scene.Password.text = "secret123";
            scene.LogInButton.StandInClick();
            Assert.True(Until(() => scene.PanelPlay.gameObject.activeSelf));
            Assert.False(scene.PanelLogIn.gameObject.activeSelf);
            Assert.False(scene.Blocker.activeSelf);
            Assert.Equal("player@example.com", PlayerPrefs.GetString("email"));
            // The token is kept so that the later check proves it changed, not merely that one
            // exists.
            string token = LogConfiguration.instance.Ptoken;
            Assert.False(string.IsNullOrEmpty(token));

            // After StandIn.Run with these arguments, Ptoken must differ from the captured value.
            StandIn.Run(3001f, 10f);
            Assert.True(Until(() => LogConfiguration.instance.Ptoken != token));
        }

        [Fact]
        public void WrongPasswordShowsLogInErrorAndFailedRequestShowsErrorBanner()
        {
            var scene = LoginScene.Build();
            scene.Email.text = "player@example.com";
            scene.Password.text = "wrong";
            scene.LogInButton.StandInClick();
            // A rejected password shows the log in error banner, leaves the button usable and
            // keeps the Play panel hidden.
            Assert.True(Until(() => BannerText() == Message("Log In Error")));
            Assert.True(scene.LogInButton.interactable);
            Assert.False(scene.PanelPlay.gameObject.activeSelf);

            // With the server stopped, the same log in ends in a time out banner, and the active
            // scene stays "0 Log In".
            Server.Stop();
            scene.Password.text = "secret123";
            scene.LogInButton.StandInClick();
            Assert.True(Until(() => BannerText() == Message("Time Out")));
            Assert.Equal("0 Log In", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void PlayTakesANewAccountToPersonalization()
        {
            var scene = SignIn();
            scene.PlayButton.StandInClick();
            // The 15-second wait covers both the scene switch and the Loading animation finishing.
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Personalization" && !Loading.isPlaying, 15f));
            // The server-side account must hold pet "none", so the default pet was saved.
            Assert.Contains("\"pet\":\"none\"", Server.FindAccount("player@example.com").Pets);
        }

        [Fact]
        public void PlayLetsANewAccountRetryWhenThePetSaveFails()
        {
            var scene = SignIn();
            // The connection drops just as the default pet is sent.
            System.Action drop = null;
            // drop is declared null first so the lambda can unsubscribe itself. It fires once, on
            // the first request sent while _Pet.pet is "none".
            drop = () =>
            {
                if (LogConfiguration.instance._Pet?.pet == "none")
                {
                    Rest.OnBeginRequest -= drop;
                    Server.Stop();
                }
            };
            Rest.OnBeginRequest += drop;
            scene.PlayButton.StandInClick();
            Assert.True(Until(() => BannerText() == Message("Time Out")));
            // Removing a delegate that is no longer attached is a no-op, so this is harmless if
            // drop already removed itself.
            Rest.OnBeginRequest -= drop;
            Assert.True(scene.PlayButton.interactable);
            Assert.False(scene.Blocker.activeSelf);
            Assert.Equal("0 Log In", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AccountLinksOpenTheirPages()
        {
            var scene = LoginScene.Build();
            scene.LogIn.CreateAccount();
            scene.LogIn.ForgotPassword();
            // The URLs are recorded in call order: CreateAccount first, ForgotPassword second.
            Assert.Equal(2, Application.StandInOpenedUrls.Count);
            Assert.Contains("registro", Application.StandInOpenedUrls[0]);
            Assert.Contains("forgot-password", Application.StandInOpenedUrls[1]);
        }

        [Fact]
        public void RedirectorWipesToTheSceneAndCleansUp()
        {
            SceneRedirector._Instance.ToTutorial();
            // Unity's overloaded == makes this reference compare equal to null once the Loading
            // object is destroyed, which the wait below relies on.
            var loading = Object.FindObjectOfType<Loading>();
            var material = Resources.Load<Material>("Materials/Transitions/Circle Transition");
            StandIn.Run(0.5f);
            // Partway through the transition the radius is between 0.3 and 0.7 and the old scene
            // is still active.
            Assert.InRange(material.GetFloat("_Radius"), 0.3f, 0.7f);
            Assert.Equal("0 Log In", SceneManager.GetActiveScene().name);

            Assert.True(Until(() => loading == null, 10f));
            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
            // Once loading ends, the radius is back to 0 and time runs at normal speed again.
            Assert.Equal(0f, material.GetFloat("_Radius"));
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
