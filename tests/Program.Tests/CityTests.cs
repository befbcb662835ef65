/*
 * Exercises the city scene end to end: each test signs in and loads the saved game through Play,
 * builds only the scene objects it needs with Go, Module and City, then drives the components and
 * checks both the scene and the account held by Server. Module fills serialized fields on objects
 * whose constructors never ran. City and GoalsWindow keep parent objects inactive while fields are
 * set, so the components find them set when they wake. Several assertions are consistent with an
 * account that starts at 500 coins: 450, 530, 650 and 500 plus a rolled amount all follow from it.
 */
using System;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs F1–F10: the city's HUD and panels, world pop-ups, save point, chests, travel, daily reward, goals,
    /// minimap, crowds and sharing.
    /// </summary>
    public class CityTests : GameTest
    {
        /// <summary>Signs in and loads the saved game, as the city scene finds it.</summary>
        void Play()
        {
            // Sign-in comes before loading the saved game. A test that needs a particular server
            // save sets Me.Game before this call so the load picks it up; one that changes
            // GameData.Current does so after it, so the load does not overwrite the change.
            SignIn();
            LoadGameData();
        }

        /// <summary>
        /// The player's account on the test server; assertions on Me check what the game posted,
        /// not its local state.
        /// </summary>
        GameServer.Account Me => Server.FindAccount("player@example.com");

        internal static GameObject Go(string name, Transform parent = null, string tag = null)
        {
            // Every object gets a RectTransform so it can serve as a UI element or a world object.
            // A tag given here must exist in the project's tag list or Unity throws on assignment.
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent);
            }

            if (tag != null)
            {
                go.tag = tag;
            }

            return go;
        }

        /// <summary>A serialized module as the scene holds it (no constructor run), with its fields set.</summary>
        internal static T Module<T>(params (string, object)[] fields)
        {
            // GetUninitializedObject skips constructors and field initializers, so every field not
            // listed keeps its default of null, zero or false.
            var module = (T)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(T));
            foreach (var (field, value) in fields)
            {
                LoginScene.Set(module, field, value);
            }

            return module;
        }

        /// <summary>
        /// The city canvas (UIManager, FocusObjectUI, PopUpUI on one object tagged "Canvas City"), the player with its
        /// Character, the cinematics player and the GameController object.
        /// </summary>
        internal static City.UIManager City(Action<GameObject> more = null)
        {
            // Created before the player and canvas are activated, so it already exists when their
            // components wake.
            new GameObject("Game Controller").tag = "GameController";
            var player = Go("Player", null, "Player");
            var avatars = Go("Avatars", player.transform);
            // Unity delays Awake on an inactive object, so Character wakes only at the
            // SetActive(true) below, with loadOnAwake already false and the three avatar models
            // already assigned.
            player.SetActive(false);
            var character = player.AddComponent<Character>();
            LoginScene.Set(character, "loadOnAwake", false);
            LoginScene.Set(character, "materialsConfigurations", Module<Utilities.MaterialsConfigurations>());
            // Each avatar name is both the child's name and the Character field it is written to,
            // so these strings must match those field names.
            foreach (var avatar in new[] { "boy", "girl", "robot" })
            {
                var model = Go(avatar, avatars.transform);
                model.AddComponent<Animator>();
                LoginScene.Set(character, avatar, model);
            }

            player.AddComponent<CharacterMovement>();

            player.SetActive(true);
            var cinema = Go("Cinematics");
            var image = Go("Cinematic Image", cinema.transform);
            Go("Video", image.transform).AddComponent<UnityEngine.UI.RawImage>();
            Make<ManagerCinematics>("Cinematics Manager", cinema.transform, ("cinematicImage", image.transform),
                ("canvasGroupCinematics", cinema.AddComponent<CanvasGroup>()), ("VideoPlayer", cinema.AddComponent<UnityEngine.Video.VideoPlayer>()));

            var canvas = Go("Canvas City", null, "Canvas City");
            // The canvas stays inactive until every module and the more callback have set their
            // fields; UIManager, FocusObjectUI and PopUpUI wake only at the SetActive(true) at the
            // end.
            canvas.SetActive(false);
            var focus = canvas.AddComponent<City.FocusObjectUI>();
            LoginScene.Set(focus, "focusPanel", Go("Focus", canvas.transform).AddComponent<UnityEngine.UI.Image>());
            LoginScene.Set(focus, "focusColor", new Color(0f, 0f, 0f, 0.5f));
            var ui = canvas.AddComponent<City.UIManager>();
            // This GoalReward, with its panel and close button, is the one GoalsWindow later reads
            // back from the goal module and hands to GoalsManagerUI, so both share a single reward
            // panel.
            var reward = Module<City.GoalReward>(("goalRewardPanel", Go("Goal Reward", canvas.transform).GetComponent<RectTransform>()),
                ("closeButtonReward", Go("Close Reward", canvas.transform).AddComponent<UnityEngine.UI.Button>()));
            // Every module field is filled, most with all-default modules. A test that needs a
            // working panel replaces its module in the more callback, which runs after these
            // defaults and before activation.
            LoginScene.Set(ui, "mapUIModule", Module<City.MapUIModule>());
            LoginScene.Set(ui, "goalUIModule", Module<City.GoalUIModule>(("goalReward", reward)));
            LoginScene.Set(ui, "chatUIModule", Module<City.ChatUIModule>());
            LoginScene.Set(ui, "pauseUIModule", Module<City.PauseUIModule>());
            LoginScene.Set(ui, "moneyUIModule", Module<City.MoneyUIModule>());
            LoginScene.Set(ui, "fillBarUiModule", Module<City.FillBarUIModule>());
            LoginScene.Set(ui, "configurationUIModule", Module<City.ConfigurationUIModule>());
            LoginScene.Set(ui, "shopUIModule", Module<City.ShopUIModule>());
            LoginScene.Set(ui, "friendsUIModule", Module<City.FriendsUIModule>());
            LoginScene.Set(ui, "notificationsUIModule", Module<City.NotificationsUIModule>());
            var popUps = canvas.AddComponent<City.PopUpUI>();
            LoginScene.Set(popUps, "popUpContainer", Go("Pop Up Container", canvas.transform).GetComponent<RectTransform>());
            // A 0.2 second pop-up animation; the chest test waits 0.5 seconds after HidePopUp,
            // longer than this, before opening the next pop-up.
            LoginScene.Set(popUps, "popUpAnimationTime", 0.2f);
            LoginScene.Set(popUps, "actionBtn", Go("Action", canvas.transform).AddComponent<UnityEngine.UI.Button>());
            LoginScene.Set(popUps, "indicatorGray", Go("Gray", canvas.transform).transform);
            LoginScene.Set(popUps, "indicatorYellow", Go("Yellow", canvas.transform).transform);
            // Runs after the defaults, so anything it assigns overrides them.
            more?.Invoke(canvas);
            canvas.SetActive(true);
            return ui;
        }

        [Fact]
        public void SavePointYesPostsTheGame()
        {
            Play();
            // Set after Play so the load cannot overwrite it; finding travel_times 4 in the server
            // copy then shows that answering yes posted the current game.
            GameData.Current._TravelTimes = 4;
            var point = Make<SaveGamePopUpHandler>("Save Point");
            point.ShowPopUp();
            // Answers the confirmation that ShowPopUp opened, through the shared YesNoPopUp
            // instance.
            YesNoPopUp._instance.Yes();
            Assert.True(Until(() => Me.Game != null && Me.Game.Contains("\"travel_times\":4")));
        }

        [Fact]
        public void TravelSortsStopsByDistanceChargesAndMovesThePlayer()
        {
            Play();
            bool loaded = false;
            // Coins are loaded from the server before the city is built; the later 450 comes from
            // this loaded 500 minus the 50 fare.
            Money.Pinstance.Load(() => loaded = true);
            Assert.True(Until(() => loaded));
            City();
            var player = GameObject.FindGameObjectWithTag("Player");
            var popup = Go("Transport Popup");
            Go("Header", popup.transform);
            Go("Title", popup.transform.GetChild(0));
            Go("Place", popup.transform.GetChild(0)).AddComponent<TMPro.TextMeshProUGUI>();
            var types = new[] { TransportType.Explora, TransportType.Regional, TransportType.SanVicente };
            var stops = new City.TransportPopUpHandler[3];
            var buttons = new City.TransportBtn[3];
            // Three stops along x at 0, 10 and 20, each with a Landing child two units further on
            // z, and one button per stop with the same transport type as its stop.
            for (int i = 0; i < 3; i++)
            {
                var stop = Go("Stop " + i);
                // Stops and buttons stay inactive until the second loop has set every field, so
                // they wake fully wired.
                stop.SetActive(false);
                stop.transform.position = new Vector3(10f * i, 0f, 0f);
                Go("Sign", stop.transform);
                Go("Landing", stop.transform).transform.position = new Vector3(10f * i, 0f, 2f);
                stops[i] = stop.AddComponent<City.TransportPopUpHandler>();
                var button = Go("Button " + i);
                button.SetActive(false);
                Go("Place txt", button.transform).AddComponent<TMPro.TextMeshProUGUI>().text = "Place " + i;
                Go("Coins txt", button.transform).AddComponent<TMPro.TextMeshProUGUI>();
                buttons[i] = button.AddComponent<City.TransportBtn>();
                LoginScene.Set(buttons[i], "trnsType", types[i]);
            }

            for (int i = 0; i < 3; i++)
            {
                LoginScene.Set(stops[i], "transportType", types[i]);
                LoginScene.Set(stops[i], "player", player);
                LoginScene.Set(stops[i], "popupPrefab", popup);
                // Every stop gets the same list, ordered 2, 0, 1, which puts the stops at x 20, 0,
                // 10 rather than in distance order; the expected prices below still rise with
                // distance.
                LoginScene.Set(stops[i], "myTransportPoints", new[] { stops[2], stops[0], stops[1] });
                LoginScene.Set(stops[i], "myTransportBtns", buttons);
                LoginScene.Set(buttons[i], "pointsOfTransport", new System.Collections.Generic.List<City.TransportPopUpHandler>(stops));
                stops[i].gameObject.SetActive(true);
                buttons[i].gameObject.SetActive(true);
            }

            // The player stands at x 1, so stop 0 is one unit away, stop 1 nine and stop 2
            // nineteen. Opening stop 0 is expected to price them 0, 50 and 68 in that order.
            player.transform.position = new Vector3(1f, 0f, 0f);
            stops[0].ShowPopUp();
            Assert.Equal(new[] { 0, 50, 68 }, new[] { stops[0].Pprice, stops[1].Pprice, stops[2].Pprice });
            // The button for the stop the player is at is hidden, and the second child of the
            // pop-up's header shows that stop's place name.
            Assert.False(buttons[0].gameObject.activeSelf);
            Assert.Equal("Place 0", UnityEngine.Object.FindObjectOfType<City.PopUpUI>().PPopUpContainer.GetChild(0).GetChild(0).GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text);
            // The coin label for stop 2 is a sprite tag, three spaces, then the 68 fare.
            Assert.Equal("<sprite=0>   68", buttons[2].TextCoins.text);

            // Travelling to stop 1 puts the player on its Landing at (10, 0, 2), takes 50 of the
            // 500 coins, counts one trip and posts the new balance.
            buttons[1].GoToPlace();
            Assert.Equal(new Vector3(10f, 0f, 2f), player.transform.position);
            Assert.Equal(450, Money.Pinstance.Pmoney);
            Assert.Equal(1, GameData.Current._TravelTimes);
            Assert.True(Until(() => Me.Coins == 450));

            // With 60 coins the 68-coin trip to stop 2 is refused: the player stays on stop 1's
            // landing and the banner shows the not-enough-money message.
            LoginScene.Set(Money.Pinstance, "money", 60);
            buttons[2].GoToPlace();
            Assert.Equal(new Vector3(10f, 0f, 2f), player.transform.position);
            Assert.True(Until(() => BannerText() == Message("Not Enough Money")));
        }

        [Fact]
        public void DailyGiftShowsAndClaimingPaysAndPostsTheClaim()
        {
            Play();
            bool loaded = false;
            Money.Pinstance.Load(() => loaded = true);
            Assert.True(Until(() => loaded));
            City();
            // The reward panel and its chest start inactive; once created, the DailyReward manager
            // is expected to show both, with the chest not yet clickable.
            var control = Go("Daily Reward");
            Go("Content", control.transform);
            control.SetActive(false);
            var chest = Go("Chest", control.transform);
            chest.SetActive(false);
            var menu = chest.AddComponent<City.ChestMenu>();
            LoginScene.Set(menu, "anim", chest.AddComponent<Animator>());
            LoginScene.Set(menu, "clickableArea", chest.GetComponent<RectTransform>());
            var coins = Go("Coins", control.transform).AddComponent<TMPro.TextMeshProUGUI>();
            // The label holds the reward amount; claiming adds these 150 to the loaded 500, giving
            // 650 both locally and on the server.
            coins.text = "150";
            var daily = Make<DailyReward.DailyReward>("Daily Reward Manager", null, ("control", control.GetComponent<RectTransform>()),
                ("coinsTxt", coins), ("chestReward", chest.GetComponent<RectTransform>()), ("QuitBtn", Go("Quit", control.transform).GetComponent<RectTransform>()));

            Assert.True(Until(() => control.activeSelf && chest.activeSelf));
            Assert.False(menu.clickable);
            daily.GetCoins();
            Assert.Equal(650, Money.Pinstance.Pmoney);
            // After the claim the panel closes by scaling to zero, and the server records the
            // claim under today's UTC date.
            Assert.True(Until(() => control.transform.localScale == Vector3.zero));
            Assert.Equal(650, Me.Coins);
            Assert.Equal(DateTime.UtcNow.Date, Me.LastDailyReward);
        }

        /// <summary>
        /// Builds one stage without a constructor: the target value, the coins it pays and its
        /// description. The container's _Stage index picks which stage the card shows.
        /// </summary>
        static GoalStruct Stage(int goal, int coins) =>
            Module<GoalStruct>(("goalValue", goal), ("moneyValue", coins), ("description", "Viaja " + goal + " veces"));

        /// <summary>
        /// The goals window as the city holds it: the card prefab, GoalsManagerUI and GoalsController with the given
        /// goals, and the canvas button that opens it.
        /// </summary>
        static GoalsManagerUI GoalsWindow(GoalContainerStruct[] containers, out Button open)
        {
            var goals = Go("Goals");
            // The goals object stays inactive while GoalsManagerUI receives its prefab and
            // containers, and it wakes only at the SetActive(true) after City.
            goals.SetActive(false);
            Go("Content", goals.transform);
            var card = Go("Goal Card");
            var label = card.AddComponent<LabelGoal>();
            // Each name is both the child's name and the LabelGoal field it fills.
            foreach (var text in new[] { "textDescription", "textActualValue", "textCoins", "textGoalValue" })
            {
                LoginScene.Set(label, text, Go(text, card.transform).AddComponent<TMPro.TextMeshProUGUI>());
            }

            LoginScene.Set(label, "sliderFillGoal", Go("Slider", card.transform).AddComponent<UnityEngine.UI.Slider>());
            var on = Go("On", card.transform);
            on.AddComponent<UnityEngine.UI.Button>();
            // The claim button and the finish image start hidden; the tests read the claim
            // button's active state to tell whether a stage can be claimed.
            on.SetActive(false);
            LoginScene.Set(label, "buttonOn", on.GetComponent<RectTransform>());
            LoginScene.Set(label, "buttonOff", Go("Off", card.transform).GetComponent<RectTransform>());
            LoginScene.Set(label, "imgFinishGoal", Go("Finish", card.transform).GetComponent<RectTransform>());
            label.transform.Find("Finish").gameObject.SetActive(false);
            LoginScene.Set(label, "awardIcon", Go("Icon", card.transform).AddComponent<UnityEngine.UI.Image>());
            LoginScene.Set(label, "particlesMedals", Go("Medals", card.transform).AddComponent<ParticleSystem>());
            LoginScene.Set(label, "awardIconsSprites", new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() });
            var manager = goals.AddComponent<GoalsManagerUI>();
            goals.AddComponent<GoalsController>();
            LoginScene.Set(manager, "prefabLabelGoal", card);
            LoginScene.Set(manager, "goalContainerStructs", containers);
            Button openButton = null;
            City(canvas =>
            {
                var ui = canvas.GetComponent<City.UIManager>();
                var panel = Go("Goals Panel", canvas.transform).GetComponent<RectTransform>();
                panel.localScale = Vector3.zero;
                openButton = Go("Open Goals", canvas.transform).AddComponent<Button>();
                // Reads back the GoalReward from City's default goal module so the manager and the
                // replacement module share one reward panel.
                var reward = Field<City.GoalUIModule>(ui, "goalUIModule")._GoalReward;
                LoginScene.Set(manager, "goalReward", reward);
                // Replaces the default goal module with one that is switched on and wired to the
                // panel, both buttons and the manager. The panel starts at zero scale, its closed
                // state.
                LoginScene.Set(ui, "goalUIModule", Module<City.GoalUIModule>(("useGoals", true), ("goalPanel", panel), ("openPanelBtn", openButton),
                    ("closePanelBtn", Go("Close Goals", canvas.transform).AddComponent<Button>()), ("goalManagerUI", manager), ("goalReward", reward)));
                LoginScene.Set(ui, "pauseUIModule", Module<City.PauseUIModule>(("pauseGroup", Go("Pause Group", canvas.transform).GetComponent<RectTransform>())));
            });
            goals.SetActive(true);
            StandIn.Frame();
            // A lambda cannot capture an out parameter, so the button passes through a local that
            // City's callback set before City returned.
            open = openButton;
            return manager;
        }

        [Fact]
        public void GoalsShowProgressAndClaimingPaysAdvancesAndSaves()
        {
            Play();
            // One recorded trip reaches the first stage (goal 1, 30 coins) but not the second
            // (goal 3, 60 coins).
            GameData.Current._TravelTimes = 1;
            var travel = Module<GoalContainerStruct>(("eTypeGoal", ETypeGoal.TravelPoints), ("myGoal", new[] { Stage(1, 30), Stage(3, 60) }));
            var manager = GoalsWindow(new[] { travel }, out var open);

            open.StandInClick();
            // Opening the window builds one card per container; this card shows progress 1 and
            // reward x30, with its claim button visible.
            Assert.True(Until(() => manager._MyLabelGoals.Count == 1 && manager._MyLabelGoals[0]._ButtonOn.gameObject.activeSelf));
            var shown = manager._MyLabelGoals[0];
            Assert.Equal("1", shown._TextProgres.text);
            Assert.Equal("x30", shown._TextCoins.text);

            // Claiming pays 30 onto 500 for 530, moves the container to stage 1 and saves a game
            // whose JSON holds _Stage 1. The card then shows the next reward, x60, and hides its
            // button because 1 trip is short of 3.
            shown._ButtonOn.GetComponent<Button>().StandInClick();
            Assert.True(Until(() => Me.Game != null && Me.Game.Contains("\"_Stage\":1")));
            Assert.Equal(530, Me.Coins);
            Assert.Equal(1, travel._Stage);
            Assert.True(Until(() => shown._TextCoins.text == "x60"));
            Assert.False(shown._ButtonOn.gameObject.activeSelf);
        }

        [Fact]
        public void PersonalizationGoalFollowsTheEndedPersonalizationNotTheTutorial()
        {
            // Written before Play so the loaded game has the tutorial unfinished and
            // personalization ended.
            Me.Game = "{\"tutorial\":false,\"personalizationEnded\":true}";
            Play();
            var tutorial = Module<GoalContainerStruct>(("eTypeGoal", ETypeGoal.Tutorial), ("myGoal", new[] { Stage(1, 20) }));
            var personalization = Module<GoalContainerStruct>(("eTypeGoal", ETypeGoal.Personalization), ("myGoal", new[] { Stage(1, 20) }));
            var manager = GoalsWindow(new[] { tutorial, personalization }, out var open);

            open.StandInClick();
            // Waits for both cards, and for the second card's progress text, before reading
            // either.
            Assert.True(Until(() => manager._MyLabelGoals.Count == 2 && !string.IsNullOrEmpty(manager._MyLabelGoals[1]._TextProgres.text)));
            // The tutorial card shows 0 and no claim button, while the personalization card shows
            // 1 with the button, so each goal reads its own flag.
            Assert.Equal("0", manager._MyLabelGoals[0]._TextProgres.text);
            Assert.False(manager._MyLabelGoals[0]._ButtonOn.gameObject.activeSelf);
            Assert.Equal("1", manager._MyLabelGoals[1]._TextProgres.text);
            Assert.True(manager._MyLabelGoals[1]._ButtonOn.gameObject.activeSelf);
        }

        /// <summary>Seeds the engine's Random so that the chest's first roll (1..100) passes the test.</summary>
        static void SeedRoll(Func<int, bool> roll)
        {
            // Tries seeds 0, 1, 2 and so on, drawing one roll from each, until a roll satisfies
            // the predicate. With int arguments Range excludes its upper bound, so rolls run from
            // 1 to 100. The predicate must accept some value in that range.
            int seed = 0;
            for (UnityEngine.Random.InitState(seed); !roll(UnityEngine.Random.Range(1, 101)); UnityEngine.Random.InitState(++seed))
            {
            }

            // Re-seeding with the winning seed makes the next Range(1, 101) call, the chest's
            // first roll, repeat that value.
            UnityEngine.Random.InitState(seed);
        }

        [Fact]
        public void ChestGivesOutfitCraftOrCoinsAndOpenedChestsStayHidden()
        {
            Play();
            Personalization.Inventory.GetInventory().CreateFlatInventory();
            var ui = City();
            var prefabs = Go("Prefabs");
            // The prefabs parent stays inactive so the award and chest pop-up templates never
            // wake; the tests read the copy that the pop-up container holds.
            prefabs.SetActive(false);
            var award = Go("Award", prefabs.transform);
            Go("Frame", award.transform);
            Go("Image", award.transform).AddComponent<Image>();
            var popup = Go("Chest Popup", prefabs.transform);
            var chestUi = Go("Chest", popup.transform);
            chestUi.SetActive(false);
            var titles = Go("Titles", chestUi.transform);
            // The test reads the award text from the fourth title, index 3.
            for (int i = 0; i < 4; i++)
            {
                Go("Title " + i, titles.transform).AddComponent<TMPro.TextMeshProUGUI>();
            }

            var menu = chestUi.AddComponent<City.ChestMenu>();
            LoginScene.Set(menu, "anim", chestUi.AddComponent<Animator>());
            LoginScene.Set(menu, "clickableArea", chestUi.GetComponent<RectTransform>());
            LoginScene.Set(menu, "awardPrefab", award.GetComponent<RectTransform>());
            LoginScene.Set(menu, "titles", titles.GetComponent<RectTransform>());
            chestUi.SetActive(true);

            // Roll bands, one per chest: 1 to 10 is expected to give an outfit piece, 11 to 35 a
            // craft item and 36 to 100 coins, as the text assertions after the loop check.
            var rolls = new Func<int, bool>[] { r => r <= 10, r => r > 10 && r <= 35, r => r > 35 };
            var chests = new GameObject[3];
            var texts = new string[3];
            for (int i = 0; i < 3; i++)
            {
                chests[i] = Go("Chest " + i);
                chests[i].SetActive(false);
                var handler = chests[i].AddComponent<City.ChestPopupHandler>();
                // The id keys GameData.Current._Chests, whose entry for the chest is expected to
                // be false once the chest is opened.
                chests[i].GetComponent<GameObjectIndexer>().id = "chest-" + i;
                LoginScene.Set(handler, "popupPrefab", popup);
                chests[i].SetActive(true);
                handler.ShowPopUp();
                var shown = UnityEngine.Object.FindObjectOfType<City.PopUpUI>().PPopUpContainer.GetComponentInChildren<City.ChestMenu>();
                // Seeding just before GetAward leaves no other random draw between the seed and
                // the chest's roll.
                SeedRoll(rolls[i]);
                shown.GetAward();
                StandIn.Frame();
                texts[i] = shown.transform.Find("Titles").GetChild(3).GetComponent<TMPro.TextMeshProUGUI>().text;
                Assert.False(chests[i].activeSelf);
                Assert.False(GameData.Current._Chests["chest-" + i]);
                // Closing the pop-up and waiting 0.5 seconds, longer than its 0.2 second
                // animation, empties the container, so the next round's lookup finds the new chest
                // menu.
                ui.HidePopUp();
                StandIn.Run(0.5f);
            }

            // An outfit award must reach the server as a personalization inventory containing
            // True, and a craft award as a non-empty items list.
            Assert.Contains(texts[0], new[] { "Sombrero x1", "Pelo x1", "Camisa x1", "Pantalon x1", "Zapatos x1" });
            Assert.True(Until(() => Me.PersonalizationInventory != null && Me.PersonalizationInventory.Contains("True")));
            Assert.Contains(texts[1], new[] { "Tijeras x1", "Cinta x1", "Tubo de tintura x1", "Token x1" });
            Assert.True(Until(() => Me.CraftInventory != null && Me.CraftInventory.Contains("\"items\":[\"")));
            Assert.StartsWith("Monedas x", texts[2]);
            // The coin amount follows the nine-character prefix "Monedas x", so a title ending in
            // 37 must leave the server at 500 + 37 = 537.
            Assert.True(Until(() => Me.Coins == 500 + int.Parse(texts[2].Substring(9))));

            // All three chests are switched back on so that the loader, not the earlier rounds,
            // must hide them.
            foreach (var chest in chests)
            {
                chest.SetActive(true);
            }

            // A ChestLoader for the chest category, set to load on Awake, is expected to hide
            // every chest whose _Chests entry is false.
            Make<ChestLoader>("Chest Loader", null, ("initializeOnAwake", true), ("targetCategory", LoadableObjectCategory.Chest));
            Assert.All(chests, chest => Assert.False(chest.activeSelf));
        }

        [Fact]
        public void TriggerZoneSchedulesItsPopUpAndPlayStartsTheMinigame()
        {
            Play();
            var ui = City();
            var prefabs = Go("Prefabs");
            prefabs.SetActive(false);
            var popup = Go("Minigame Popup", prefabs.transform);
            Go("Message txt", popup.transform).AddComponent<TMPro.TextMeshProUGUI>();
            Go("Image MiniGame", popup.transform).AddComponent<Image>();
            Go("PlayBtn", popup.transform).AddComponent<Button>();
            var zone = Go("Tower Blox Zone");
            // The zone stays inactive while the handler receives its prefab, name and game type.
            zone.SetActive(false);
            var handler = zone.AddComponent<MiniGamePopUpHandler>();
            LoginScene.Set(handler, "popupPrefab", popup);
            LoginScene.Set(handler, "minigameName", "Tower Blox");
            LoginScene.Set(handler, "miniGame", MiniGameType.TowerBlox);
            zone.SetActive(true);
            var player = GameObject.FindGameObjectWithTag("Player");
            // This position is what the saved game is later checked for, through the 3.0 in its
            // JSON.
            player.transform.position = new Vector3(3f, 0f, 4f);
            var action = Field<Button>(ui.GetComponent<City.PopUpUI>(), "actionBtn");

            // Entering the trigger makes PopUpUI's action button usable and saves the game; the
            // pop-up's content is checked only after that button is clicked.
            StandIn.Send(zone, "OnTriggerEnter", player.AddComponent<BoxCollider>());
            Assert.True(action.interactable);
            Assert.True(Until(() => Me.Game != null && Me.Game.Contains("3.0")));
            action.StandInClick();
            var container = ui.GetComponent<City.PopUpUI>().PPopUpContainer;
            Assert.Equal("Tower Blox", container.Q<TMPro.TextMeshProUGUI>("Message txt").text);

            // Play counts one Tower Blox game and is expected to load the scene of that name.
            container.Q<Button>("PlayBtn").StandInClick();
            Assert.Equal(1, GameData.Current._TowerBloxTimesPlayed);
            Assert.True(Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tower Blox", 15f));
        }

        [Fact]
        public void HudBuildsItsModulesAndButtonsOpenAndClosePanels()
        {
            Play();
            RectTransform map = null;
            Button openMap = null, closeMap = null;
            TMPro.TextMeshProUGUI money = null, feedback = null;
            // The callback swaps in a map module that is switched on, with a closed panel and both
            // buttons, and a money module wired to two texts, an ease curve and a particle parent
            // whose child holds a ParticleSystem.
            var ui = City(canvas =>
            {
                var ui = canvas.GetComponent<City.UIManager>();
                map = Go("Map Panel", canvas.transform).GetComponent<RectTransform>();
                map.localScale = Vector3.zero;
                openMap = Go("Open Map", canvas.transform).AddComponent<Button>();
                closeMap = Go("Close Map", canvas.transform).AddComponent<Button>();
                LoginScene.Set(ui, "mapUIModule", Module<City.MapUIModule>(("useMap", true), ("mapPanel", map), ("openPanelBtn", openMap), ("closePanelBtn", closeMap)));
                money = Go("Money", canvas.transform).AddComponent<TMPro.TextMeshProUGUI>();
                feedback = Go("Feedback", canvas.transform).AddComponent<TMPro.TextMeshProUGUI>();
                var particles = Go("Coins Particles", canvas.transform);
                Go("Burst", particles.transform).AddComponent<ParticleSystem>();
                LoginScene.Set(ui, "moneyUIModule", Module<City.MoneyUIModule>(("useMoney", true), ("moneyTxt", money), ("feedBackCoin", feedback),
                    ("curveFeedBackMoney", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)), ("parentParticleCoins", particles.transform)));
            });
            // No Money.Load runs in this test, and the label reads 0.
            Assert.Equal("0", money.text);

            openMap.StandInClick();
            // Opening scales the panel to one and focuses the canvas. Holding Escape for one frame
            // must close the panel and clear the focus just as the close button does.
            Assert.True(Until(() => map.localScale == Vector3.one && global::City.FocusObjectUI.instance._IsFocused));
            StandIn.SetKey(KeyCode.Escape, true);
            StandIn.Frame();
            StandIn.SetKey(KeyCode.Escape, false);
            Assert.True(Until(() => map.localScale == Vector3.zero && !global::City.FocusObjectUI.instance._IsFocused));
            openMap.StandInClick();
            Assert.True(Until(() => map.localScale == Vector3.one));
            closeMap.StandInClick();
            Assert.True(Until(() => map.localScale == Vector3.zero));

            // Raising the balance from 0 to 30 and calling UpdateMoney shows the new total and the
            // difference, +30, in green.
            LoginScene.Set(Money.Pinstance, "money", 30);
            ui.UpdateMoney();
            Assert.Equal("30", money.text);
            Assert.Equal("+30", feedback.text);
            Assert.Equal(Color.green, feedback.color);
        }

        [Fact]
        public void MinimapPlacesAndFiltersPointsMapsThePlayerAndMovesItsCamera()
        {
            Play();
            Button openMap = null;
            City(canvas =>
            {
                var map = Go("Map Panel", canvas.transform).GetComponent<RectTransform>();
                map.localScale = Vector3.zero;
                openMap = Go("Open Map", canvas.transform).AddComponent<Button>();
                LoginScene.Set(canvas.GetComponent<City.UIManager>(), "mapUIModule", Module<City.MapUIModule>(("useMap", true), ("mapPanel", map),
                    ("openPanelBtn", openMap), ("closePanelBtn", Go("Close Map", canvas.transform).AddComponent<Button>())));
            });
            var world = new GameObject("World") { tag = "World" };
            world.AddComponent<MeshRenderer>();
            // A 200 by 200 world on x and z, carrying a MeshRenderer and the World tag.
            world.transform.localScale = new Vector3(200f, 1f, 200f);
            var player = GameObject.FindGameObjectWithTag("Player").transform;
            player.position = new Vector3(50f, 0f, 50f);
            foreach (var (type, at) in new[] { (ETypePointOfInterest.MiniGame, new Vector3(-50f, 0f, -50f)), (ETypePointOfInterest.Question, Vector3.zero) })
            {
                var point = Make<TypePointOfInterest>(type.ToString(), null, ("eTypePointOfInterest", type));
                point.transform.position = at;
            }

            // Two orthographic cameras over the minimap at x 1000: the general one at size 2, the
            // focus one at size 3, one unit up and one unit right.
            var camera = new GameObject("Map Camera").AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 2f;
            camera.transform.position = new Vector3(1000f, 0f, -10f);
            var focusCamera = new GameObject("Focus Camera").AddComponent<Camera>();
            focusCamera.orthographic = true;
            focusCamera.orthographicSize = 3f;
            focusCamera.transform.position = new Vector3(1001f, 1f, -10f);
            var minimap = Go("Minimap");
            minimap.SetActive(false);
            var image = Go("Map Image", minimap.transform).AddComponent<SpriteRenderer>();
            image.sprite = new Sprite();
            // The map image is 10 units across at x 1000, so world x and z map at 10 / 200 = 0.05:
            // the player at (50, 50) lands at (1002.5, 2.5), the minigame at (-50, -50) at (997.5,
            // -2.5), and the question at the origin at (1000, 0).
            image.transform.localScale = new Vector3(10f, 10f, 1f);
            var landmark = Go("Player landmark", minimap.transform);
            Go("Player Icon", landmark.transform);
            minimap.transform.position = new Vector3(1000f, 0f, 0f);
            LoginScene.Set(minimap.AddComponent<MapTransform>(), "camGeneral", camera);
            minimap.SetActive(true);
            var little = Go("Little Map");
            var buttons = new Button[4];
            // Selected tabs use alpha 115/255 and unselected tabs 76/255; after a tab is clicked
            // the test reads back 76 from the rounded alpha.
            var selected = new Color(1f, 1f, 1f, 115f / 255f);
            for (int i = 0; i < 4; i++)
            {
                buttons[i] = Go("Tab " + i).AddComponent<Button>();
                buttons[i].gameObject.AddComponent<Image>().color = selected;
                Go("Outline", buttons[i].transform);
            }

            var icons = Go("Icons").transform;
            // buttons 0 to 3 are the devourer, question, minigame and transport tabs in that
            // order, so buttons[2] filters minigame points.
            var manager = Make<MapManager>("Map Manager", null, ("dropDownMenu", Go("Drop Down").GetComponent<RectTransform>()), ("littleMap", little),
                ("devourerBtn", buttons[0]), ("questionBtn", buttons[1]), ("miniGameBtn", buttons[2]), ("transportBtn", buttons[3]),
                ("selected", selected), ("unselected", new Color(1f, 1f, 1f, 76f / 255f)), ("typeDevourer", ETypePointOfInterest.Devourer),
                ("typeQuestion", ETypePointOfInterest.Question), ("typeMinigame", ETypePointOfInterest.MiniGame), ("typeTransport", ETypePointOfInterest.BusStation),
                ("parentImgs", icons));
            // Zoom stays between sizes 1 and 8, and the general camera's x is held to 990 to 1010
            // and its y to -10 to 10.
            Make<CameraManagerMiniMap>("Minimap Cameras", null, ("camFocusPlayer", focusCamera), ("camGeneral", camera), ("zoomIntensity", 1f),
                ("minZoom", 1f), ("maxZoom", 8f), ("timeToFocus", 0.2f), ("minXCameraPosition", 990f), ("maxXCameraPosition", 1010f),
                ("minYCameraPosition", -10f), ("maxYCameraPosition", 10f));
            StandIn.Frame();
            Assert.Equal(new Vector3(1002.5f, 2.5f, 0f), landmark.transform.position);
            Assert.True(little.activeSelf);

            openMap.StandInClick();
            // Opening the map lays out one icon per point of interest, which the test then finds
            // by lower-case type name.
            Assert.True(Until(() => icons.childCount == 2 && icons.GetChild(0).gameObject.activeSelf));
            var game = icons.Find("minigame");
            Assert.Equal(new Vector3(997.5f, -2.5f, 0f), game.position);
            Assert.Equal(new Vector3(1000f, 0f, 0f), icons.Find("question").position);
            buttons[2].StandInClick();
            Assert.False(game.gameObject.activeSelf);
            Assert.True(icons.Find("question").gameObject.activeSelf);
            Assert.Equal(76, (int)Mathf.Round(buttons[2].GetComponent<Image>().color.a * 255));

            // With the player moved to the origin, the little map is expected to hide.
            player.position = Vector3.zero;
            StandIn.Frame();
            Assert.False(little.activeSelf);
            // A scroll of 100 drives the size from 2 down to the minimum of 1, and zooming leaves
            // the focus camera off.
            StandIn.SetAxis("Mouse ScrollWheel", 100f);
            StandIn.Frame();
            StandIn.SetAxis("Mouse ScrollWheel", 0f);
            Assert.Equal(1f, camera.orthographicSize);
            Assert.False(focusCamera.gameObject.activeSelf);
            // Dragging with the left button from x 500 to a far-left x pushes the camera the other
            // way until its x is clamped at the maximum of 1010.
            StandIn.SetMouseButton(0, true, new Vector3(500f, 300f, 0f));
            StandIn.Frame();
            StandIn.SetMouse(new Vector3(-100000f, 300f, 0f));
            StandIn.Frame();
            StandIn.SetMouseButton(0, false);
            Assert.Equal(1010f, camera.transform.position.x);
            // FocusPlayer switches to the focus camera and copies that camera's position and its
            // size of 3 onto the general camera.
            manager.FocusPlayer();
            Assert.True(Until(() => focusCamera.gameObject.activeSelf && !camera.gameObject.activeSelf));
            Assert.Equal(focusCamera.transform.position, camera.transform.position);
            Assert.Equal(3f, camera.orthographicSize);
        }

        [Fact]
        public void EnteringAZoneMovesTheNextNpcGroupToItsSpots()
        {
            var zones = new GameObject("Zonas");
            // Two zones under Zonas, each with a Sit spot at x 1 and a Walk spot at x 2, placed at
            // z = 10 times the zone number, so zone 2's Sit spot is (1, 0, 20).
            for (int z = 1; z <= 2; z++)
            {
                var zone = new GameObject("Zona " + z);
                zone.transform.SetParent(zones.transform);
                foreach (var (tag, x) in new[] { ("Sit", 1f), ("Walk", 2f) })
                {
                    var spot = new GameObject(tag) { tag = tag };
                    spot.transform.position = new Vector3(x, 0f, 10f * z);
                    spot.transform.SetParent(zone.transform);
                }
            }

            var groups = new[] { new GameObject("PersonajesNpc"), new GameObject("PersonajesNpc 2") };
            // The first group, which holds NpcManager, stays inactive until the zone parent and
            // the second group are set.
            groups[0].SetActive(false);
            foreach (var group in groups)
            {
                for (int i = 0; i < 2; i++)
                {
                    new GameObject("Npc " + i, typeof(Animation)).transform.SetParent(group.transform);
                }
            }

            var npcs = groups[0].AddComponent<NpcManager>();
            LoginScene.Set(npcs, "zonasPadre", zones);
            LoginScene.Set(npcs, "Npc2", groups[1]);
            groups[0].SetActive(true);
            var triggers = new[] { new GameObject("Trigger Zona 1", typeof(ZoneDetection)), new GameObject("Trigger Zona 2", typeof(ZoneDetection)) };
            var player = new GameObject("Player") { tag = "Player" }.AddComponent<BoxCollider>();
            StandIn.Frame();

            // Entering zone 2's trigger moves the first group: its first NPC goes to the Sit spot
            // and plays Sit, and its second plays Walk.
            StandIn.Send(triggers[1], "OnTriggerEnter", player);
            Assert.Equal(new Vector3(1f, 0f, 20f), groups[0].transform.GetChild(0).position);
            Assert.True(groups[0].transform.GetChild(0).GetComponent<Animation>().IsPlaying("Sit"));
            Assert.True(groups[0].transform.GetChild(1).GetComponent<Animation>().IsPlaying("Walk"));
            // Entering zone 1 next moves the second group, putting its second NPC on zone 1's Walk
            // spot at (2, 0, 10), and leaves the first group in place, so the groups take turns.
            StandIn.Send(triggers[0], "OnTriggerEnter", player);
            Assert.Equal(new Vector3(2f, 0f, 10f), groups[1].transform.GetChild(1).position);
            Assert.True(groups[1].transform.GetChild(1).GetComponent<Animation>().IsPlaying("Walk"));
            Assert.Equal(new Vector3(1f, 0f, 20f), groups[0].transform.GetChild(0).position);
        }

        [Fact]
        public void SharingOnAPhoneWritesTheScreenshotAndHandsItToTheShareSheet()
        {
            // Set to Android so ClickShare takes the phone path.
            Application.platform = RuntimePlatform.Android;
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var share = Make<ShareContentManager>("Share", null, ("canvas", canvas.transform), ("widthLogo", 200f), ("heigthLogo", 100f));
            string file = System.IO.Path.Combine(Application.temporaryCachePath, "shared img.png");
            // Deleted first so the existence check proves that this call wrote the file;
            // File.Delete does not throw when the file is absent.
            System.IO.File.Delete(file);

            share.ClickShare("Mira mi puntaje");
            StandIn.Frame();
            Assert.True(System.IO.File.Exists(file));
            // Exactly one share is expected, carrying only the written file and the given text.
            var shared = Assert.Single(NativeShare.StandInShared);
            Assert.Equal(new[] { file }, shared.StandInFiles);
            Assert.Equal("Mira mi puntaje", shared.StandInText);
            // ClickShare adds one child to the canvas, and it must be gone within half a second.
            Assert.Equal(1, canvas.transform.childCount);
            StandIn.Run(0.5f);
            Assert.Equal(0, canvas.transform.childCount);
        }
    }
}
