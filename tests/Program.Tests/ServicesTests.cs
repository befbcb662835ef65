/*
 * Drives the program-wide services through the GameTest helpers. SignIn and LoadGameData prepare
 * an account on the local Server, the StandIn calls move frames, time, keys and clicks, and Until
 * waits on a condition. Each fact builds or takes a singleton, acts on it, and checks memory, the
 * Server account, the FMOD buses or the active scene. Private fields are read with Field and
 * written with LoginScene.Set, so several checks depend on serialized field names. The Playing,
 * Muted and TapBanner helpers at the end serve the audio, cinematic and banner facts.
 */
using System.Linq;
using Banners;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs B1–B11: the program-wide services (game data, coins, banners, errors, loading, dialogs, pause, audio,
    /// cinematics, visual effects).
    /// </summary>
    public class ServicesTests : GameTest
    {
        public ServicesTests()
        {
            // A banner left open by an earlier test would still block the back key: the game starts with none.
            typeof(Banner).GetProperty("IsOpen").SetValue(null, false);
        }

        [Fact]
        public void GameDataSavesToTheServerAndLoadsBack()
        {
            SignIn();
            LoadGameData();
            GameData.Current._Position = new Vector3(1f, 2f, 3f);
            GameData.Current._MaxConductionKilometers = 12;
            // _MaxConductionKilometers is written as 12 and then 8, yet 12 is expected after the
            // reload, so the lower second write must not lower the stored value.
            GameData.Current._MaxConductionKilometers = 8;
            GameData.Current._TravelTimes = 4;
            bool saved = false;
            GameData.Save(() => saved = true);
            Assert.True(Until(() => saved));
            // The position is matched as it appears in the account's stored JSON, with one decimal
            // per component, so any change to the serializer's number format breaks this check.
            Assert.Contains("\"position\":{\"x\":1.0,\"y\":2.0,\"z\":3.0}", Server.FindAccount("player@example.com").Game);

            // Reads while the data is away start one request, which serves them all.
            int requests = 0;
            System.Action count = () => requests++;
            // Requests are counted from the unload until the reload finishes: the two null reads
            // of Current must share one request, giving 1 rather than 2.
            Rest.OnBeginRequest += count;
            GameData.Unload();
            // Nothing else here starts a load, so reading Current while the data is away must both
            // return null at once and start the fetch that later fills it.
            Assert.Null(GameData.Current);
            Assert.Null(GameData.Current);
            Assert.True(Until(() => GameData.Current != null));
            // Unsubscribing before the assertions keeps the static event free of this handler for
            // later facts, even when an assertion fails.
            Rest.OnBeginRequest -= count;
            Assert.Equal(1, requests);
            Assert.Equal(new Vector3(1f, 2f, 3f), GameData.Current._Position);
            Assert.Equal(12, GameData.Current._MaxConductionKilometers);
            Assert.Equal(4, GameData.Current._TravelTimes);
        }

        [Fact]
        public void GameDataLoadCallsBackOnceAndKeepsTheLoadedProgress()
        {
            var account = Server.FindAccount("player@example.com");
            SignIn();
            LoadGameData();
            GameData.Current._TravelTimes = 4;
            bool saved = false;
            GameData.Save(() => saved = true);
            Assert.True(Until(() => saved));

            // A caller whose first run fails: the loaded progress stays, here and on the server.
            int calls = 0;
            // The callback throws only on its first call. If Load retried or called back again,
            // calls would end above 1 once the extra half second has passed.
            GameData.Load(() =>
            {
                if (++calls == 1)
                {
                    throw new System.InvalidOperationException("the caller failed");
                }
            });
            Assert.True(Until(() => calls > 0));
            // Half a second lets any second callback arrive before the count is checked.
            StandIn.Run(0.5f);
            Assert.Equal(1, calls);
            Assert.Equal(4, GameData.Current._TravelTimes);
            Assert.Contains("\"travel_times\":4", account.Game);

            // A saved game the client cannot read: the caller hears once, with data in place.
            account.Game = "{\"travel_times\":\"many\"}";
            // Unloading makes Load fetch the unreadable account data rather than reuse what is
            // already in memory.
            GameData.Unload();
            calls = 0;
            GameData seen = null;
            GameData.Load(() =>
            {
                calls++;
                seen = GameData.Current;
            });
            Assert.True(Until(() => calls > 0));
            StandIn.Run(0.5f);
            Assert.Equal(1, calls);
            Assert.NotNull(seen);
        }

        /// <summary>
        /// A load made while the server is down leaves default data (_TravelTimes 0 instead of 4).
        /// Saving that data later must be refused through the failure callback, so the server keeps
        /// 4.
        /// </summary>
        [Fact]
        public void GameDataFromAFailedLoadIsNotSavedOverTheProgress()
        {
            SignIn();
            LoadGameData();
            GameData.Current._TravelTimes = 4;
            bool saved = false;
            GameData.Save(() => saved = true);
            Assert.True(Until(() => saved));

            // The server is unreachable for the load, then back for the save.
            Server.Stop();
            GameData.Load();
            Assert.True(Until(() => GameData.Current._TravelTimes == 0));
            // Reusing Server.Port lets the client reach the restarted server at the address it
            // already uses.
            Server.Start(Server.Port);
            bool failed = false;
            saved = false;
            GameData.Save(() => saved = true, () => failed = true);
            // Waiting on either callback and then asserting which one ran tells a refused save
            // apart from a hang.
            Assert.True(Until(() => saved || failed));
            Assert.True(failed);
            Assert.False(saved);
            Assert.Contains("\"travel_times\":4", Server.FindAccount("player@example.com").Game);

            // A fresh load from the restarted server shows the saved progress survived.
            LoadGameData();
            Assert.Equal(4, GameData.Current._TravelTimes);
        }

        [Fact]
        public void MoneyKeepsTheBalanceOnTheServer()
        {
            SignIn();
            var money = Money.Pinstance;
            bool done = false;
            money.Load(() => done = true);
            Assert.True(Until(() => done));
            // Trace with a start of 100: +50 makes 150 on the server. A 30-coin travel leaves 120
            // (start+20), and a 1000-coin travel is refused. A mini game's 7 coins bring it to 127
            // (start+27), and a cleared mini game's 5 coins are dropped.
            int start = money.Pmoney;
            money.Pmoney = start + 50;
            Assert.True(Until(() => Server.FindAccount("player@example.com").Coins == start + 50));

            bool moved = false;
            money.SpendOnTravel(30, () => moved = true, null);
            Assert.True(moved);
            Assert.Equal(start + 20, money.Pmoney);
            // moved stays true because this success callback would reset it and must not run when
            // the balance is short; the refusal shows only as the Not Enough Money banner.
            money.SpendOnTravel(1000, () => moved = false, null);
            Assert.True(moved);
            Assert.True(Until(() => BannerText() == Message("Not Enough Money")));

            // After StartMiniGameMoney, Pmoney reads the round's own count starting at 0, so
            // adding 7 gives 7. EndMiniGameMoney then adds those 7 to the main balance.
            money.StartMiniGameMoney();
            money.Pmoney += 7;
            Assert.Equal(7, money.Pmoney);
            done = false;
            money.EndMiniGameMoney(() => done = true);
            Assert.True(Until(() => done));
            Assert.Equal(start + 27, money.Pmoney);
            money.StartMiniGameMoney();
            money.Pmoney += 5;
            // ClearMiniGame discards the round's coins, so the balance stays at start+27.
            money.ClearMiniGame();
            Assert.Equal(start + 27, money.Pmoney);

            // Zero is a valid balance: it must reach the server and come back from a reload as 0.
            money.Pmoney = 0;
            Assert.True(Until(() => Server.FindAccount("player@example.com").Coins == 0));
            done = false;
            money.Load(() => done = true);
            Assert.True(Until(() => done));
            Assert.Equal(0, money.Pmoney);
        }

        [Fact]
        public void BannerSequenceShowsItsMessagesInOrderAndRunsTheCallback()
        {
            var container = BannerContainer._Instance;
            // SetInfo defines a one-panel sequence on the fly: index 0 with its text, pose and
            // banner size.
            container.SetInfo("One Banner", 0, "Hola", TypePose.happy, BannerType.Little);
            container.StartSequence("One Banner");
            // A tap during the pop-in is ignored; the tap after it still closes the banner.
            Assert.True(Field<GameObject>(Banner._Instance, "closeBtnLittle").GetComponent<Button>().StandInClick());
            Assert.True(Until(() => BannerText() == "Hola"));
            // The happy pose is recognised by the sprite's name, so that asset must be named
            // Happy.
            Assert.Equal("Happy", Field<UnityEngine.UI.Image>(Banner._Instance, "imageRobot").sprite.name);
            TapBanner();
            Assert.True(Until(() => !Banner.IsOpen));

            // Map Tutorial is a configured sequence; Message(name, index) gives each panel's
            // expected text, and each tap moves on one panel until the last tap closes the banner.
            container.StartSequence("Map Tutorial");
            Assert.True(Until(() => BannerText() == Message("Map Tutorial", 0)));
            TapBanner();
            Assert.True(Until(() => BannerText() == Message("Map Tutorial", 1)));
            TapBanner();
            Assert.True(Until(() => !Banner.IsOpen));

            bool called = false;
            // The callback is tied to index 1, the second panel, and must fire only when that
            // panel is closed, not when it appears.
            container.SetCallback("Time Out", 1, () => called = true);
            container.StartSequence("Time Out");
            Assert.True(Until(() => BannerText() == Message("Time Out", 0)));
            TapBanner();
            Assert.True(Until(() => BannerText() == Message("Time Out", 1)));
            Assert.False(called);
            TapBanner();
            Assert.True(Until(() => called));
            Assert.False(Banner.IsOpen);
            // The blocker must also be hidden, or it would go on catching input after the banner
            // has closed.
            Assert.False(Field<GameObject>(Banner._Instance, "blocker").activeSelf);
            // Callbacks registered with SetCallback stay on the shared container, so this one is
            // removed for later facts.
            container.CleanAllCallbacks("Time Out", 1);
        }

        [Fact]
        public void WebErrorsShowTheirBannersAndAnExpiredSessionLogsOut()
        {
            // ViewError maps a status line to a banner: 500 to the Cannot Resolve Host message and
            // 404 to the Time Out message.
            ErrorReceiver.ViewError("HTTP/1.1 500 Internal Server Error");
            Assert.True(Until(() => BannerText() == Message("Cannot Resolve Host")));
            ErrorReceiver.ViewError("HTTP/1.1 404 Not Found");
            Assert.True(Until(() => BannerText() == Message("Time Out")));

            SignIn();
            SceneManager.LoadScene("City");
            StandIn.Frame();
            // With this token, the next server call is expected to come back as an expired
            // session. Here that call is the balance write that changing Pmoney triggers.
            LogConfiguration.instance.Ptoken = "expired";
            Money.Pinstance.Pmoney += 1;
            Assert.True(Until(() => BannerText() == Message("Session Expired")));
            TapBanner();
            // Tapping the banner returns to the log-in scene. The wait ends only once loading has
            // also stopped, with a 15-second limit.
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "0 Log In" && !Loading.isPlaying, 15f));
        }

        [Fact]
        public void LoadingIndicatorShowsWhileRequestsRun()
        {
            SignIn();
            // Unity delays Awake of components added to an inactive object until it is activated,
            // so LoadingIndicator starts with its Spinner child already in place.
            var indicator = new GameObject("Loading Indicator", typeof(CanvasGroup));
            indicator.SetActive(false);
            var spinner = new GameObject("Spinner").AddComponent<Animator>();
            spinner.transform.SetParent(indicator.transform);
            spinner.enabled = false;
            indicator.AddComponent<LoadingIndicator>();
            indicator.SetActive(true);
            var group = indicator.GetComponent<CanvasGroup>();
            // With no request running, the indicator starts hidden at alpha 0.
            Assert.Equal(0f, group.alpha);

            int done = 0;
            // Two overlapping loads: the spinner starts at once and alpha rises after a frame.
            // After both finish, the spinner runs until a fade of under half a second brings alpha
            // back to 0 and disables it.
            Money.Pinstance.Load(() => done++);
            Money.Pinstance.Load(() => done++);
            Assert.True(spinner.enabled);
            StandIn.Frame();
            Assert.True(group.alpha > 0f);
            Assert.True(Until(() => done == 2));
            Assert.True(spinner.enabled);
            StandIn.Run(0.5f);
            Assert.Equal(0f, group.alpha);
            Assert.False(spinner.enabled);
        }

        [Fact]
        public void YesNoPopUpOpensAndAnswers()
        {
            bool yes = false, no = false;
            var popup = YesNoPopUp._instance;
            popup.Open("Title", "Question?", () => yes = true, () => no = true);
            // Open sets IsOpen at once while the panel's scale animates; 0.3 seconds lets it reach
            // Vector3.one.
            Assert.True(YesNoPopUp.IsOpen);
            StandIn.Run(0.3f);
            Assert.Equal("Question?", Field<GameObject>(popup, "msgText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(Field<GameObject>(popup, "yes").activeSelf);
            Assert.Equal(Vector3.one, popup._panel.localScale);
            // Clicking yes runs the yes action, closes the dialog at once and then shrinks the
            // panel to zero scale.
            Field<GameObject>(popup, "yes").GetComponent<Button>().StandInClick();
            Assert.True(yes);
            Assert.False(YesNoPopUp.IsOpen);
            StandIn.Run(0.3f);
            Assert.Equal(Vector3.zero, popup._panel.localScale);

            // Escape answers no: the no action runs, and this yes action, which would set yes back
            // to false, does not.
            popup.Open("Title", "Again?", () => yes = false, () => no = true);
            StandIn.Run(0.3f);
            StandIn.SetKey(KeyCode.Escape, true);
            StandIn.Frame();
            StandIn.SetKey(KeyCode.Escape, false);
            Assert.True(no);
            Assert.True(yes);
            Assert.False(YesNoPopUp.IsOpen);

            no = false;
            // A null yes action is accepted, and the no button still calls its own action.
            popup.Open("Title", "Once more?", null, () => no = true);
            StandIn.Run(0.3f);
            Field<GameObject>(popup, "no").GetComponent<Button>().StandInClick();
            Assert.True(no);
        }

        [Fact]
        public void PauseAndResumeFireTheirEventsAndSetTheTimeScale()
        {
            var events = new System.Collections.Generic.List<string>();
            var manager = PauseGameManager.Instance;
            new GameObject("Pause Handler").AddComponent<GeneralPauseHandler>();
            manager.OnSoftPause += r => events.Add("soft pause " + r);
            manager.OnPause += r => events.Add("pause " + r);
            manager.OnSoftResume += r => events.Add("soft resume " + r);
            manager.OnResume += r => events.Add("resume " + r);

            manager.Pause(PauseReason.PausedByUser);
            // A second Pause for the same reason must not fire the events again; the list at the
            // end holds one soft pause and one pause.
            manager.Pause(PauseReason.PausedByUser);
            Assert.True(manager.paused);
            Assert.Equal(0f, Time.timeScale);
            // A user pause halves the music bus volume to 0.5 and sets the world music's Pause
            // parameter to 1.
            FMODUnity.RuntimeManager.GetBus("bus:/MUSIC").getVolume(out float music);
            Assert.Equal(0.5f, music);
            FModHandler.Play("event:/MUSICAS/MusicaMundo").getParameterByName("Pause", out float pause);
            Assert.Equal(1f, pause);

            manager.Resume(PauseReason.PausedByUser);
            Assert.False(manager.paused);
            Assert.Equal(1f, Time.timeScale);
            FMODUnity.RuntimeManager.GetBus("bus:/MUSIC").getVolume(out music);
            Assert.Equal(1f, music);
            // Each pause fires its soft event before the full one, and resume follows the same
            // order.
            Assert.Equal(new[] { "soft pause PausedByUser", "pause PausedByUser", "soft resume PausedByUser", "resume PausedByUser" }, events);

            // A pause by the application stops time but leaves the music volume at 1; only the
            // user pause lowered it.
            manager.Pause(PauseReason.PausedByApplication);
            Assert.Equal(0f, Time.timeScale);
            FMODUnity.RuntimeManager.GetBus("bus:/MUSIC").getVolume(out music);
            Assert.Equal(1f, music);
            // Resuming leaves the shared PauseGameManager unpaused for later facts.
            manager.Resume(PauseReason.PausedByApplication);
        }

        [Fact]
        public void PauseMenusLogOutAndQuitThroughTheExitDialog()
        {
            SceneManager.LoadScene("City");
            StandIn.Frame();
            var menu = new GameObject("Pause Menu");
            menu.SetActive(false);
            var entries = new ExtraEventButton[4];
            int extra = 0;
            // Four entries stacked 100 units apart (y 0, 100, 200, 300), each with a label and an
            // extra event that counts its calls.
            for (int i = 0; i < entries.Length; i++)
            {
                var button = new GameObject("Entry " + i, typeof(RectTransform)).AddComponent<Button>();
                button.transform.SetParent(menu.transform);
                button.transform.position = new Vector3(0f, i * 100f, 0f);
                new GameObject("Label", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>().transform.SetParent(button.transform);
                entries[i] = new ExtraEventButton { button = button, onClick = new UnityEngine.Events.UnityEvent() };
                entries[i].onClick.AddListener(() => extra++);
            }
            var exit = new GameObject("Exit").AddComponent<Button>();
            exit.transform.SetParent(menu.transform);
            var indicator = new GameObject("Indicator").transform;
            indicator.SetParent(menu.transform);
            var pauseMenu = menu.AddComponent<City.PauseMenu>();
            // The menu's private serialized fields are written before activation, so its setup
            // finds them all in place.
            LoginScene.Set(pauseMenu, "selectables", entries);
            LoginScene.Set(pauseMenu, "exitButton", exit);
            LoginScene.Set(pauseMenu, "indicator", indicator);
            LoginScene.Set(pauseMenu, "selectedColor", Color.yellow);
            LoginScene.Set(pauseMenu, "normalColor", Color.white);
            // After activation the indicator settles on entries[3], the last entry, and no extra
            // event has run.
            menu.SetActive(true);
            StandIn.Run(0.2f);
            Assert.Equal(entries[3].button.transform.position, indicator.position);
            Assert.Equal(0, extra);

            // Clicking entry 1 moves the indicator to it, colours its label yellow and the others
            // white, and runs its extra event once.
            entries[1].button.StandInClick();
            StandIn.Run(0.2f);
            Assert.Equal(entries[1].button.transform.position, indicator.position);
            Assert.Equal(Color.yellow, entries[1].button.GetComponentInChildren<TMPro.TextMeshProUGUI>().color);
            Assert.Equal(Color.white, entries[3].button.GetComponentInChildren<TMPro.TextMeshProUGUI>().color);
            Assert.Equal(1, extra);

            var menuU2 = new GameObject("Pause Menu U2");
            menuU2.SetActive(false);
            var u2 = menuU2.AddComponent<PauseMenuU2>();
            // An empty selectable list is enough for PauseMenuU2's quit path.
            LoginScene.Set(u2, "selectables", new ExtraEventButton[0]);
            LoginScene.Set(u2, "indicator", new GameObject("Indicator U2", typeof(RectTransform)).GetComponent<RectTransform>());
            menuU2.SetActive(true);
            u2.CallQuit();
            StandIn.Run(0.3f);
            var popup = YesNoPopUp._instance;
            // The quit dialog's message is compared word for word, accents included.
            Assert.Equal("Todo tu progreso no guardado se perderá.", Field<GameObject>(popup, "msgText").GetComponent<TMPro.TextMeshProUGUI>().text);
            // Escape cancels: the dialog closes and no quit is requested. A second CallQuit
            // answered with Yes does request it.
            StandIn.SetKey(KeyCode.Escape, true);
            StandIn.Frame();
            StandIn.SetKey(KeyCode.Escape, false);
            Assert.False(YesNoPopUp.IsOpen);
            Assert.False(Application.StandInQuitRequested);
            u2.CallQuit();
            StandIn.Run(0.3f);
            popup.Yes();
            Assert.True(Application.StandInQuitRequested);

            // The exit button opens the log-out dialog, found by its title in the tittleText
            // field. Yes then signs out and loads the log-in scene.
            exit.StandInClick();
            StandIn.Run(0.3f);
            Assert.Equal("Vas a cerrar sesión", Field<GameObject>(popup, "tittleText").GetComponent<TMPro.TextMeshProUGUI>().text);
            popup.Yes();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "0 Log In" && !Loading.isPlaying, 15f));
        }

        [Fact]
        public void AudioPlaysSceneMusicAndKeepsTheSwitchesInPlayerPrefs()
        {
            FMODUnity.RuntimeManager.StandInRoute("event:/MUSICAS", "bus:/MUSIC");
            var musicObject = new GameObject("Music");
            musicObject.SetActive(false);
            var music = musicObject.AddComponent<FModMusicManager>();
            // Each SceneMusicInfo maps one event to the scenes it plays in; City and Tutorial
            // share the world music.
            LoginScene.Set(music, "eventPairs", new[]
            {
                new SceneMusicInfo { EventPath = "event:/MUSICAS/MusicaMundo", Scenes = new[] { "City", "Tutorial" } },
                new SceneMusicInfo { EventPath = "event:/MUSICAS/MusicaFaro", Scenes = new[] { "Lighthouse" } },
            });
            musicObject.SetActive(true);
            StandIn.Frame();
            // No music plays before a listed scene loads. City starts MusicaMundo, and Lighthouse
            // stops it and starts MusicaFaro.
            Assert.False(Playing("event:/MUSICAS/MusicaMundo"));
            SceneManager.LoadScene("City");
            StandIn.Run(0.1f);
            Assert.True(Playing("event:/MUSICAS/MusicaMundo"));
            SceneManager.LoadScene("Lighthouse");
            StandIn.Run(0.1f);
            Assert.False(Playing("event:/MUSICAS/MusicaMundo"));
            Assert.True(Playing("event:/MUSICAS/MusicaFaro"));

            // In these prefs 1 means switched off: ToggleMusic 1 leaves the music bus muted and
            // the off button shown when the panel starts. Toggling then writes 0 and unmutes.
            PlayerPrefs.SetInt("ToggleMusic", 1);
            var panel = new GameObject("Sound Settings");
            panel.SetActive(false);
            var audio = panel.AddComponent<ToggleSwitchAudio>();
            foreach (var field in new[] { "buttonOffMusic", "buttonOnMusic", "buttonOffEffects", "buttonOnEffects" })
            {
                var button = new GameObject(field, typeof(RectTransform));
                button.transform.SetParent(panel.transform);
                LoginScene.Set(audio, field, button.GetComponent<RectTransform>());
            }
            panel.SetActive(true);
            Assert.True(Muted("bus:/MUSIC"));
            Assert.True(Field<RectTransform>(audio, "buttonOffMusic").gameObject.activeSelf);
            bool? changed = null;
            audio.valueChangedMusic += value => changed = value;
            // valueChangedMusic is expected to pass false here, as the bus becomes unmuted.
            audio.ChangeStateMusic();
            Assert.False(changed);
            Assert.False(Muted("bus:/MUSIC"));
            Assert.Equal(0, PlayerPrefs.GetInt("ToggleMusic"));
            // The effects switch goes the other way: it mutes the SFX bus and stores 1.
            audio.ChangeStateSfx();
            Assert.True(Muted("bus:/SFX"));
            Assert.Equal(1, PlayerPrefs.GetInt("ToggleSfx"));

            // The bus is unmuted first so its mute is seen to come from FaroOut. FaroOut also
            // switches the music from MusicaFaro back to MusicaMundo.
            FModHandler.MuteBus("bus:/ObjetosCiudad", false);
            FModAudioManager.FaroOut();
            Assert.True(Muted("bus:/ObjetosCiudad"));
            Assert.False(Playing("event:/MUSICAS/MusicaFaro"));
            Assert.True(Playing("event:/MUSICAS/MusicaMundo"));

            var switchObject = new GameObject("Switch", typeof(RectTransform));
            switchObject.SetActive(false);
            var toggle = switchObject.AddComponent<ToggleSwitch>();
            var indicator = new GameObject("Indicator", typeof(RectTransform), typeof(Image));
            indicator.transform.SetParent(switchObject.transform);
            LoginScene.Set(toggle, "toggleIndicator", indicator.GetComponent<RectTransform>());
            LoginScene.Set(toggle, "baseToggleImage", switchObject.AddComponent<Image>());
            LoginScene.Set(toggle, "indicatorOutlineGlow", new GameObject("Glow"));
            LoginScene.Set(toggle, "indicatorOutlineToggle", new GameObject("Outline").AddComponent<Image>());
            LoginScene.Set(toggle, "onColorBase", Color.green);
            // With no ToggleState stored, the switch starts off and mutes the music bus that was
            // unmuted above. A pointer-down turns it on, unmutes it, stores 1 and colours the base
            // with onColorBase.
            switchObject.SetActive(true);
            Assert.False(toggle.IsOn);
            Assert.True(Muted("bus:/MUSIC"));
            toggle.OnPointerDown(null);
            StandIn.Run(0.5f);
            Assert.True(toggle.IsOn);
            Assert.False(Muted("bus:/MUSIC"));
            Assert.Equal(1, PlayerPrefs.GetInt("ToggleState"));
            Assert.Equal(80f, indicator.transform.position.x, 2);
            Assert.Equal(Color.green, switchObject.GetComponent<Image>().color);
        }

        [Fact]
        public void CinematicPlaysIntoTheRenderTextureThenRestoresAudioAndCallsBack()
        {
            var root = new GameObject("Cinematics", typeof(RectTransform), typeof(CanvasGroup), typeof(UnityEngine.Video.VideoPlayer));
            root.SetActive(false);
            var image = new GameObject("Cinematic Image", typeof(RectTransform));
            image.transform.SetParent(root.transform);
            new GameObject("Video", typeof(RectTransform), typeof(RawImage)).transform.SetParent(image.transform);
            image.SetActive(false);
            var cinematics = root.AddComponent<ManagerCinematics>();
            LoginScene.Set(cinematics, "cinematicImage", image.transform);
            LoginScene.Set(cinematics, "canvasGroupCinematics", root.GetComponent<CanvasGroup>());
            LoginScene.Set(cinematics, "VideoPlayer", root.GetComponent<UnityEngine.Video.VideoPlayer>());
            root.SetActive(true);

            // ToggleSfx 1 means effects must stay muted once the cinematic restores the audio.
            PlayerPrefs.SetInt("ToggleSfx", 1);
            bool after = false, finished = false;
            System.Action onFinish = () => finished = true;
            ManagerCinematics.OnFinish += onFinish;
            // An application pause is in place before playback, and the cinematic must have
            // cleared it when it ends.
            PauseGameManager.Instance.Pause(PauseReason.PausedByApplication);
            var clip = new UnityEngine.Video.VideoClip { length = 2d };
            // The clip lasts 2 seconds; the after callback is expected within 5.
            cinematics.SetVideoAndPlay(clip, null, false, false, false, false, 1f, "event:/MUSICAS/MusicaCinematicaFaro", () => after = true);
            var texture = Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture");
            StandIn.Frame();
            Assert.True(cinematics.IsPlaying);
            // Both the RawImage and the VideoPlayer must use the Cinematic RenderTexture loaded
            // from Resources.
            Assert.Same(texture, image.GetComponentInChildren<RawImage>().texture);
            Assert.Same(texture, root.GetComponent<UnityEngine.Video.VideoPlayer>().targetTexture);
            Assert.True(Muted("bus:/MUSIC"));
            Assert.True(Playing("event:/MUSICAS/MusicaCinematicaFaro"));

            Assert.True(Until(() => after, 5f));
            // Afterwards the music bus is unmuted and unpaused, effects stay muted per ToggleSfx,
            // the cinematic's own music has stopped and the pause is cleared.
            Assert.False(Muted("bus:/MUSIC"));
            Assert.True(Muted("bus:/SFX"));
            FMODUnity.RuntimeManager.GetBus("bus:/MUSIC").getPaused(out bool paused);
            Assert.False(paused);
            Assert.False(Playing("event:/MUSICAS/MusicaCinematicaFaro"));
            Assert.False(PauseGameManager.Instance.paused);
            // OnFinish fires later than the after callback, within a further 0.6 seconds, along
            // with hiding the image and fading the group to 0.
            Assert.False(finished);
            StandIn.Run(0.6f);
            ManagerCinematics.OnFinish -= onFinish;
            Assert.True(finished);
            Assert.False(image.activeSelf);
            Assert.Equal(0f, root.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void VisualEffectsComeFromThePoolAndReturnToIt()
        {
            var manager = VisualFXManager.Instance;
            var pivot = new GameObject("Pivot").transform;
            // PlayVFXAt takes an effect by name, places it at the position under the given pivot
            // and starts its particle system.
            var coin = manager.PlayVFXAt("Coin", new Vector3(1f, 2f, 3f), pivot, Quaternion.identity);
            Assert.NotNull(coin);
            Assert.Same(pivot, coin.transform.parent);
            Assert.Equal(new Vector3(1f, 2f, 3f), coin.transform.position);
            Assert.True(coin.GetComponent<ParticleSystem>().isPlaying);
            // Without a parent the effect hangs under the manager. Three overlapping requests get
            // three distinct objects, so an effect still playing is not handed out twice.
            var second = manager.PlayVFXAt("Coin", Vector3.zero);
            var third = manager.PlayVFXAt("Coin", Vector3.zero);
            Assert.Same(manager.transform, third.transform.parent);
            Assert.Equal(3, new[] { coin, second, third }.Distinct().Count());
            // An unknown effect name yields null.
            Assert.Null(manager.PlayVFXAt("Missing", Vector3.zero));

            // After 1.2 seconds the effects have ended and gone inactive, and the next request
            // gets coin back, the first one taken.
            StandIn.Run(1.2f);
            Assert.False(coin.gameObject.activeSelf);
            Assert.False(third.gameObject.activeSelf);
            Assert.Same(coin, manager.PlayVFXAt("Coin", Vector3.one));
        }

        static bool Playing(string path)
        {
            // Reads FModHandler's private static cachedEvents, so this depends on that field's
            // name and type.
            var cached = (System.Collections.Generic.Dictionary<string, FMOD.Studio.EventInstance>)typeof(FModHandler)
                .GetField("cachedEvents", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            // An event that was never cached leaves instance at its default value, and that
            // default is what gets queried.
            cached.TryGetValue(path, out var instance);
            instance.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
            return state == FMOD.Studio.PLAYBACK_STATE.PLAYING;
        }

        static bool Muted(string bus)
        {
            FMODUnity.RuntimeManager.GetBus(bus).getMute(out bool mute);
            return mute;
        }

        /// <summary>Taps the one button that the shown panel offers (close, next), as a player would.</summary>
        static void TapBanner()
        {
            // Half a second lets the panel's pop-in finish, so the tap is not ignored the way the
            // banner fact's early tap is.
            StandIn.Run(0.5f);
            // Hidden panels have a zero x scale, so buttons whose parent has a positive x scale
            // belong to the shown panel. Assert.Single fails if none or several match.
            var shown = Banner._Instance.GetComponentsInChildren<Button>().Where(b => b.transform.parent.localScale.x > 0f);
            Assert.True(Assert.Single(shown).StandInClick());
        }
    }
}
