/*
 * Tests for the devourer chase and fight. Helpers build a city scene with a fight on top, draw
 * mouse strokes through the figure detector, and play fights to a win or a loss. Most fight tests
 * first call Play so saved game data exists. They then call Build to wire the scene, Touch to
 * start the fight, and Win or forced hits to end it. The assertions then read GameData.Current,
 * the tally panels and the overworld devourer's state. Objects get their fields set while inactive
 * and are only then activated, so the components start up with those fields already in place.
 */
using System.Collections.Generic;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs L1–L3: the overworld devourer, the figure-drawing fight and the lighthouse tutorial.
    /// </summary>
    public class DevourerTests : GameTest
    {
        /// <summary>Draws a stroke through the given screen points on the detector, a few frames per segment.</summary>
        private static Figures Stroke(CatFigures.FigureDetector detector, params Vector2[] path)
        {
            // Holds the last figure the detector raised during this stroke and stays none if it
            // raises nothing. The handler captures this local, so each call reads only its own
            // result.
            Figures result = Figures.none;
            detector.FigureDetected += figure => result = figure;
            var data = new PointerEventData(EventSystem.current);
            // The stroke starts with the mouse at the first point, pressed there before any
            // movement.
            StandIn.SetMouse(path[0]);
            detector.OnPointerDown(data);
            for (int i = 1; i < path.Length; i++)
            {
                // Each segment is cut into 20 interpolated frames. For a segment from (0.2w, 0.5h)
                // to (0.8w, 0.5h), step 10 gives t = 0.5 and the mouse at (0.5w, 0.5h). A
                // three-point path takes 40 frames. A one-point path skips the loop, so it is a
                // press and release in place.
                for (int step = 1; step <= 20; step++)
                {
                    StandIn.SetMouse(Vector2.Lerp(path[i - 1], path[i], step / 20f));
                    StandIn.Frame();
                }
            }
            // Releasing ends the stroke, and the one second that follows lets the detector finish
            // before the result is read.
            detector.OnPointerUp(data);
            StandIn.Run(1f);
            return result;
        }

        /// <summary>Signs in and loads the saved game, as the city scene finds it.</summary>
        void Play()
        {
            SignIn();
            LoadGameData();
        }

        GameServer.Account Me => Server.FindAccount("player@example.com");

        /// <summary>
        /// Reuses the component if the object already has one and adds it otherwise. Then it sets
        /// each named field through LoginScene.Set, in the given order, and returns the component.
        /// </summary>
        static T Add<T>(GameObject go, params (string, object)[] fields) where T : Component
        {
            var component = go.GetComponent<T>() ?? go.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                LoginScene.Set(component, field, value);
            }

            return component;
        }

        static GameObject Go(string name, Transform parent = null) => CityTests.Go(name, parent);

        /// <summary>The fight scene's pieces, the overworld devourer and the character it chases.</summary>
        sealed class Scene
        {
            public DevourerFight.DFGameManager Manager;
            public DevourerFight.Player Player;
            public DevourerFight.DevourerUIManager Ui;
            public OverworldDevourer Overworld;
            public GameObject Character;
            public GameObject PositiveTally, NegativeTally, Send;
            public City.QuestionContainer Question;
        }

        /// <summary>
        /// The city (map panel, focus, HUD) with the fight set on top: figure detector, DFGameManager with its
        /// devourer spawner, the fight Player, the minigame canvas with DevourerUIManager, the lighthouse tutorial
        /// and an overworld devourer that holds the question path.
        /// </summary>
        Scene Build(string questionPath = null, bool hits = false)
        {
            // The Scene collects the pieces the helpers and assertions need later, so no test has
            // to search for them.
            var s = new Scene();
            // The city's HUD gets a map module with a map panel and a fill-bar module with one
            // light bar; the touch test later reads that map panel's scale.
            var ui = CityTests.City(canvas =>
            {
                var hud = canvas.GetComponent<City.UIManager>();
                LoginScene.Set(hud, "mapUIModule", CityTests.Module<City.MapUIModule>(("mapPanel", Go("Map Panel", canvas.transform).GetComponent<RectTransform>())));
                LoginScene.Set(hud, "fillBarUiModule", CityTests.Module<City.FillBarUIModule>(("lightBars", new[] { Go("Light Bar", canvas.transform).AddComponent<Image>() })));
            });
            // The character found by the Player tag gets a collider so Touch can build a Collision
            // from it.
            s.Character = GameObject.FindGameObjectWithTag("Player");
            s.Character.AddComponent<BoxCollider>();
            new GameObject("Question21", typeof(Question21));
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";

            // The detector starts inactive so its points list and line renderer are set before it
            // wakes.
            var detector = new GameObject("Figure Detector");
            detector.SetActive(false);
            Add<CatFigures.FigureDetector>(detector, ("points", new List<Vector2>()), ("lineRenderer", detector.AddComponent<LineRenderer>()));
            detector.SetActive(true);

            // A devourer as its prefab holds it: brain, modules, faction sign under a holder.
            var prefab = new GameObject("Devourer");
            // The prefab stays inactive, so the template itself never runs as a devourer.
            prefab.SetActive(false);
            var sign = new GameObject("Sign Holder");
            sign.transform.SetParent(prefab.transform);
            var indicator = new GameObject("Sign", typeof(SpriteRenderer));
            indicator.transform.SetParent(sign.transform);
            prefab.AddComponent<Animator>();
            // With hits set, the attack check radius grows from 0.5 to 100, far past the
            // character's distance. The losing test then drives the Animator float named by
            // activeColliderCurveId, "Hit", to make the attacks land.
            Add<DevourerFight.Devourer>(prefab, ("alias", "Devourer"), ("BaseLife", 1), ("factionIndicator", indicator.GetComponent<SpriteRenderer>()),
                ("motionDelay", 0.2f), ("stopMin", 1f), ("stopMax", 1f), ("activeColliderCurveId", "Hit"), ("attackCheckRadius", hits ? 100f : 0.5f),
                ("shakeNoise", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)));
            prefab.AddComponent<DevourerFight.DevourerBrain>();
            prefab.AddComponent<DevourerFight.DevourerMotion>();
            prefab.AddComponent<DevourerFight.DevourerSounds>();

            var game = new GameObject("Devourer Fight");
            game.SetActive(false);
            // Registers the prefab under the name "Devourer" at index 0 on the fight's spawner;
            // the fight object stays inactive until its manager is wired.
            Add<Spawner>(game, ("prefabs", new List<SpawnerAssetInfo> { new SpawnerAssetInfo("Devourer", prefab, 0) }));
            var fighter = Go("Fight Player");
            fighter.SetActive(false);
            fighter.AddComponent<BoxCollider>();
            fighter.AddComponent<Cinemachine.CinemachineImpulseSource>();
            // The fight Player starts with 3 hit health and shares the city's UI manager.
            s.Player = Add<DevourerFight.Player>(fighter, ("hitHealth", 3), ("uiManager", ui));

            var minigame = Go("Minigame UI");
            minigame.SetActive(false);
            minigame.AddComponent<Canvas>();
            var panel = Go("Devourer UI", minigame.transform);
            panel.SetActive(false);
            s.PositiveTally = Go("Positive", panel.transform);
            s.NegativeTally = Go("Negative", panel.transform);
            // Both tallies start hidden, so the win and loss tests can tell which one the fight
            // turned on.
            s.PositiveTally.SetActive(false);
            s.NegativeTally.SetActive(false);
            s.Question = QuestionsTests.QuestionPopup(true).container;
            var hearts = Go("Hearts", panel.transform);
            Add<Spawner>(panel, ("prefabs", new List<SpawnerAssetInfo>()));
            // The UI manager reuses the panel's CanvasGroup if it has one and otherwise adds one.
            // Every field it is given points at a child of the panel or at an object built above.
            s.Ui = Add<DevourerFight.DevourerUIManager>(panel, ("activeGroup", panel.GetComponent<CanvasGroup>() ?? panel.AddComponent<CanvasGroup>()),
                ("detector", detector), ("flashImage", Go("Flash", panel.transform).AddComponent<Image>()),
                ("vignetteImage", Go("Vignette", panel.transform).AddComponent<Image>()), ("trigger", panel.AddComponent<EventTrigger>()),
                ("heartSlotPrefab", Go("Heart Slot")), ("heartContainer", hearts.GetComponent<RectTransform>()),
                ("heartLossEffect", Go("Heart Loss", panel.transform).AddComponent<ParticleSystem>()),
                ("devourerFacesContainer", Go("Faces", panel.transform).GetComponent<RectTransform>()), ("nonTallyGroups", new CanvasGroup[0]),
                ("wavesCountTxt", Go("Wave", panel.transform).AddComponent<TMPro.TextMeshProUGUI>()),
                ("totalWavesTxt", Go("Waves", panel.transform).AddComponent<TMPro.TextMeshProUGUI>()),
                ("tallyPanel", Go("Tally", panel.transform)), ("positiveTally", s.PositiveTally), ("negativeTally", s.NegativeTally),
                ("questionContainer", s.Question), ("questionParent", s.Question.transform.parent.gameObject),
                ("closePopupButton", Go("Close", panel.transform).AddComponent<Button>()), ("pauseButton", Go("Pause", panel.transform).AddComponent<Button>()),
                ("pauseImg", Go("Pause Image", panel.transform).AddComponent<Image>()), ("playImg", Go("Play Image", panel.transform).AddComponent<Image>()),
                ("pausePanel", Go("Pause Panel", panel.transform)), ("detectorCanvas", Go("Detector Canvas", panel.transform).AddComponent<Canvas>()),
                ("tutorialPanel", Go("Tutorial", panel.transform)));
            panel.SetActive(true);

            var lighthouse = new GameObject("Lighthouse Tutorial", typeof(Animator));
            lighthouse.SetActive(false);
            var hud = Go("In Game HUD");
            Go("Coins", hud.transform);
            var tutorial = Add<DevourerFight.LighthouseTutorial>(lighthouse, ("uiManager", ui), ("hud", hud), ("inGameHUD", hud.transform),
                ("bar", Go("Bar")), ("barTutorial", Go("Bar Fill").AddComponent<Image>()), ("shineParticles", Go("Shine")));
            // Building the tutorial before the manager lets the manager be handed it as
            // faroTutorial.
            lighthouse.SetActive(true);

            s.Send = Go("Send");
            Go("Label", s.Send.transform).AddComponent<TMPro.TextMeshProUGUI>();
            // Two waves of one devourer each, 0.5 s apart. Win's loop of two waves relies on this
            // maxWaveCount of 2.
            s.Manager = Add<DevourerFight.DFGameManager>(game, ("maxWaveCount", 2), ("enemiesPerRound", 1), ("newWaveDelay", 0.5f),
                ("minigameUI", minigame), ("gameUI", Go("Game UI")), ("vCam", Go("Fight Camera")), ("OverworldPlayer", s.Character),
                ("sendButton", s.Send), ("faroTutorial", tutorial));
            // These four values are set directly, not through Add, after the fields above and
            // before the fight object activates.
            s.Manager.Player = s.Player;
            s.Manager.anotherPlayer = s.Character.transform;
            s.Manager.radius = 20f;
            s.Manager.thickness = 25f;
            game.SetActive(true);

            // The overworld devourer is made last, and one frame lets every activated component
            // run once before the test continues.
            s.Overworld = Overworld("devourer-1", questionPath);
            StandIn.Frame();
            return s;
        }

        /// <summary>An overworld devourer of the city that holds the question path.</summary>
        static OverworldDevourer Overworld(string id, string questionPath)
        {
            var overworld = new GameObject("Overworld Devourer");
            overworld.SetActive(false);
            // The indexer id is the key the tests look up in GameData.Current._AliveDevourers.
            overworld.AddComponent<GameObjectIndexer>().id = id;
            var devourer = Add<OverworldDevourer>(overworld, ("center", Vector3.zero), ("detectionRadius", 5f), ("motionSpeed", 4f), ("questionPath", questionPath));
            // loseCoins is turned off so the devourer is made with no coin loss.
            devourer.loseCoins = false;
            overworld.SetActive(true);
            return devourer;
        }

        /// <summary>Chases the character into the devourer and touches it, as the overworld does.</summary>
        static void Touch(Scene s)
        {
            // The character steps out to x = 20, far beyond the detection radius of 5, for one
            // frame and then comes back to x = 3. This is the same out-and-back the first test
            // uses to make the devourer chase.
            s.Character.transform.position = new Vector3(20f, 0f, 0f);
            StandIn.Frame();
            s.Character.transform.position = new Vector3(3f, 0f, 0f);
            // Waits until the devourer has moved toward the character. Then the collision is
            // delivered by message rather than by physics.
            Assert.True(Until(() => s.Overworld.transform.position.x > 1f));
            StandIn.Send(s.Overworld.gameObject, "OnCollisionEnter", new Collision(s.Character.GetComponent<Collider>()));
        }

        /// <summary>
        /// Figure shapes in screen fractions from 0 to 1, scaled to pixels in Draw. They match the
        /// strokes of the detector test. For down, the middle point has the lower y (0.2) between
        /// two at 0.8; for up, the middle point has the higher y.
        /// </summary>
        static readonly Dictionary<Figures, Vector2[]> Paths = new Dictionary<Figures, Vector2[]>
        {
            [Figures.horizontal] = new[] { new Vector2(0.2f, 0.5f), new Vector2(0.8f, 0.5f) },
            [Figures.vertical] = new[] { new Vector2(0.5f, 0.8f), new Vector2(0.5f, 0.2f) },
            [Figures.down] = new[] { new Vector2(0.2f, 0.8f), new Vector2(0.5f, 0.2f), new Vector2(0.8f, 0.8f) },
            [Figures.up] = new[] { new Vector2(0.2f, 0.2f), new Vector2(0.5f, 0.8f), new Vector2(0.8f, 0.2f) },
            [Figures.left] = new[] { new Vector2(0.8f, 0.8f), new Vector2(0.2f, 0.5f), new Vector2(0.8f, 0.2f) },
            [Figures.right] = new[] { new Vector2(0.2f, 0.8f), new Vector2(0.8f, 0.5f), new Vector2(0.2f, 0.2f) },
            [Figures.lightning] = new[] { new Vector2(0.2f, 0.9f), new Vector2(0.8f, 0.7f), new Vector2(0.2f, 0.5f), new Vector2(0.8f, 0.3f), new Vector2(0.2f, 0.1f) },
        };

        /// <summary>Draws the figure of the devourers' faction and plays the attack animation's event.</summary>
        static Figures Draw(Scene s, Figures figure)
        {
            // Scales each fraction by the screen size; (0.2, 0.5) becomes (0.2 × width, 0.5 ×
            // height).
            var path = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(Paths[figure], p => new Vector2(p.x * Screen.width, p.y * Screen.height)));
            var drawn = Stroke(s.Manager.Detector, path);
            // The attack is performed by sending the animation-event message straight to the fight
            // Player after the stroke.
            StandIn.Send(s.Player.gameObject, "OnAttackPerform");
            return drawn;
        }

        /// <summary>
        /// Counts devourers over every faction list, so it is zero only when all factions are
        /// cleared.
        /// </summary>
        static int Alive(Scene s) => System.Linq.Enumerable.Sum(s.Manager.RegisteredDevourers.Values, l => l.Count);

        /// <summary>Plays the fight to a win: each wave is cleared by drawing its devourers' figures.</summary>
        static void Win(Scene s)
        {
            // Waits for the first spawn, then hides the tutorial before any figure is drawn.
            Assert.True(Until(() => Alive(s) > 0));
            Object.FindObjectOfType<DevourerFight.DevourerUIManager>().HideTutorial();
            int waves = 0;
            // Two waves, matching the maxWaveCount of 2 given in Build.
            while (waves < 2)
            {
                Assert.True(Until(() => Alive(s) > 0, 5f));
                waves++;
                // Clears the wave one faction at a time. The first faction with devourers is
                // drawn, and its figure must come back from the detector unchanged. Within 3 s its
                // list must be empty while the others keep their count. With one devourer per
                // round, others is 0 on each pass.
                while (Alive(s) > 0)
                {
                    var faction = System.Linq.Enumerable.First(s.Manager.RegisteredDevourers, p => p.Value.Count > 0).Key;
                    var others = Alive(s) - s.Manager.RegisteredDevourers[faction].Count;
                    Assert.Equal(faction, Draw(s, faction));
                    Assert.True(Until(() => s.Manager.RegisteredDevourers[faction].Count == 0, 3f));
                    Assert.Equal(others, Alive(s));
                }
            }
        }

        [Fact]
        public void OverworldDevourerWaitsChasesACharacterThatComesBackAndReturnsPastItsRadius()
        {
            // The character is built alone here, with no city. It starts at x = 3, inside the
            // radius of 5 around the center, and the devourer still must not move.
            var player = new GameObject("Player", typeof(BoxCollider));
            player.transform.position = new Vector3(3f, 0f, 0f);
            var avatar = new GameObject("Avatar");
            avatar.SetActive(false);
            avatar.transform.SetParent(player.transform);
            var character = avatar.AddComponent<Character>();
            LoginScene.Set(character, "loadOnAwake", false);
            LoginScene.Set(character, "materialsConfigurations", new Utilities.MaterialsConfigurations());
            foreach (var kind in new[] { "boy", "girl", "robot" })
            {
                var model = new GameObject(kind);
                model.transform.SetParent(avatar.transform);
                LoginScene.Set(character, kind, model);
            }
            // The avatar activates only after its models and settings are set, and loadOnAwake is
            // off.
            avatar.SetActive(true);

            var holder = new GameObject("Devourer");
            holder.SetActive(false);
            var devourer = holder.AddComponent<OverworldDevourer>();
            LoginScene.Set(devourer, "center", Vector3.zero);
            LoginScene.Set(devourer, "detectionRadius", 5f);
            LoginScene.Set(devourer, "motionSpeed", 2f);
            holder.SetActive(true);

            // The devourer must hold still at the center for a full second while the character
            // stays in range.
            StandIn.Run(1f);
            Assert.Equal(Vector3.zero, holder.transform.position);
            player.transform.position = new Vector3(20f, 0f, 0f);
            StandIn.Frame();
            // After a frame out at x = 20, the character comes back to x = 4. At speed 2, half a
            // second is enough to pass x = 0.5.
            player.transform.position = new Vector3(4f, 0f, 0f);
            StandIn.Run(0.5f);
            Assert.True(holder.transform.position.x > 0.5f);

            // At x = 40 the devourer must first chase past its radius of 5, then go back to within
            // 0.5 of the center and stay there for another second.
            player.transform.position = new Vector3(40f, 0f, 0f);
            Assert.True(Until(() => holder.transform.position.x > 5f));
            Assert.True(Until(() => holder.transform.position.magnitude <= 0.5f));
            StandIn.Run(1f);
            Assert.True(holder.transform.position.magnitude <= 0.5f);
        }

        [Fact]
        public void FigureDetectorTurnsStrokesIntoFigures()
        {
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            var holder = new GameObject("Figure Detector");
            holder.SetActive(false);
            holder.AddComponent<LineRenderer>();
            var detector = holder.AddComponent<CatFigures.FigureDetector>();
            // The detector gets a fresh points list and its line renderer before it activates, as
            // in Build.
            LoginScene.Set(detector, "points", new List<Vector2>());
            LoginScene.Set(detector, "lineRenderer", holder.GetComponent<LineRenderer>());
            holder.SetActive(true);

            float w = Screen.width, h = Screen.height;
            // The strokes share the same screen fractions as Paths. Each must come back as its own
            // figure.
            Assert.Equal(Figures.horizontal, Stroke(detector, new Vector2(0.2f * w, 0.5f * h), new Vector2(0.8f * w, 0.5f * h)));
            Assert.Equal(Figures.vertical, Stroke(detector, new Vector2(0.5f * w, 0.8f * h), new Vector2(0.5f * w, 0.2f * h)));
            Assert.Equal(Figures.down, Stroke(detector, new Vector2(0.2f * w, 0.8f * h), new Vector2(0.5f * w, 0.2f * h), new Vector2(0.8f * w, 0.8f * h)));
            Assert.Equal(Figures.up, Stroke(detector, new Vector2(0.2f * w, 0.2f * h), new Vector2(0.5f * w, 0.8f * h), new Vector2(0.8f * w, 0.2f * h)));
            Assert.Equal(Figures.left, Stroke(detector, new Vector2(0.8f * w, 0.8f * h), new Vector2(0.2f * w, 0.5f * h), new Vector2(0.8f * w, 0.2f * h)));
            Assert.Equal(Figures.right, Stroke(detector, new Vector2(0.2f * w, 0.8f * h), new Vector2(0.8f * w, 0.5f * h), new Vector2(0.2f * w, 0.2f * h)));
            Assert.Equal(Figures.lightning, Stroke(detector, new Vector2(0.2f * w, 0.9f * h), new Vector2(0.8f * w, 0.7f * h), new Vector2(0.2f * w, 0.5f * h), new Vector2(0.8f * w, 0.3f * h), new Vector2(0.2f * w, 0.1f * h)));
            // A tap after a figure is no figure.
            Assert.Equal(Figures.none, Stroke(detector, new Vector2(0.5f * w, 0.5f * h)));
        }

        [Fact]
        public void TouchingTheChasedCharacterStartsTheFight()
        {
            Play();
            var s = Build();
            // The map panel's scale is set to one first, so its change to zero shows that the
            // touch hid the map.
            var map = Object.FindObjectOfType<City.UIManager>()._MapUIModule._MapPanel;
            map.localScale = Vector3.one;
            Touch(s);
            Assert.Equal(Vector3.zero, map.localScale);
            // One devourer means the first wave spawned with enemiesPerRound of 1. The fight
            // Player is active by then.
            Assert.True(Until(() => Alive(s) == 1));
            Assert.True(s.Player.gameObject.activeSelf);
            StandIn.Frame();
            // After one more frame, the overworld devourer is checked back at the center.
            Assert.True(s.Overworld.transform.position == Vector3.zero);
        }

        [Fact]
        public void ClearingTheLastWaveWinsStoresTheDevourerAndShowsItsQuestionThenTheNextFightIsWonToo()
        {
            Play();
            // Question path "1" makes the win show that question's text in the popup container.
            var s = Build("1");
            Touch(s);
            Win(s);
            Assert.True(Until(() => !s.Overworld.gameObject.activeSelf, 5f));
            // After the win, the devourer's id is stored as not alive and the defeated count goes
            // to 1. The devourer object is made inactive.
            Assert.False(GameData.Current._AliveDevourers["devourer-1"]);
            Assert.Equal(1, GameData.Current._DefeatedDevourers);
            Assert.Equal("Ordena lo que más te gusta hacer en tu tiempo libre", s.Question.transform.parent.Q<TMPro.TextMeshProUGUI>("Question").text);
            // The send button stays hidden after the win.
            Assert.False(s.Send.activeSelf);

            // Ending the sequence gives control back to the overworld character and turns the
            // fight Player off, which lets a second devourer be touched.
            s.Manager.EndGameSequence();
            Assert.True(Until(() => s.Character.activeSelf && !s.Player.gameObject.activeSelf));
            // The second devourer has no question path. Its win is checked by the positive tally,
            // and the defeated count rises to 2.
            s.Overworld = Overworld("devourer-2", null);
            Touch(s);
            Win(s);
            Assert.True(Until(() => s.PositiveTally.activeSelf && !s.Overworld.gameObject.activeSelf, 5f));
            Assert.False(GameData.Current._AliveDevourers["devourer-2"]);
            Assert.Equal(2, GameData.Current._DefeatedDevourers);
        }

        [Fact]
        public void LosingAllHealthLosesAndKeepsTheDevourer()
        {
            Play();
            // With hits set, the devourers' attack check reaches the player from anywhere.
            var s = Build(hits: true);
            Touch(s);
            Assert.True(Until(() => Alive(s) > 0));
            Object.FindObjectOfType<DevourerFight.DevourerUIManager>().HideTutorial();
            // Forces every devourer's "Hit" animator curve to 1, so their attacks land until the
            // player's 3 health is gone.
            foreach (var devourer in Object.FindObjectsOfType<DevourerFight.Devourer>())
            {
                devourer.GetComponent<Animator>().SetFloat("Hit", 1f);
            }

            // The loss shows the negative tally within 10 s. The player's health is at or below
            // zero, no positive tally shows, and the overworld devourer stays active with no entry
            // stored for its id.
            Assert.True(Until(() => s.NegativeTally.activeSelf, 10f));
            Assert.True(s.Player._CurrentHealth <= 0);
            Assert.False(s.PositiveTally.activeSelf);
            Assert.True(s.Overworld.gameObject.activeSelf);
            Assert.False(GameData.Current._AliveDevourers.ContainsKey("devourer-1"));
        }

        [Fact]
        public void FirstWinRunsTheLighthouseTutorialAndLoadsQuestion21()
        {
            Play();
            // No question path is given, so this first win goes on to the lighthouse tutorial.
            var s = Build();
            Touch(s);
            Win(s);
            Assert.True(Until(() => s.PositiveTally.activeSelf && !s.Overworld.gameObject.activeSelf, 5f));
            s.Manager.EndGameSequence();
            Assert.True(Until(() => s.Character.activeSelf && !s.Player.gameObject.activeSelf));
            // Adds a stored answer for question 14 to the account before the reward popup and
            // tutorial banners run.
            Me.Answers.Add(new KeyValuePair<string, string>("14", "{\"id\":\"14\",\"answers\":[1,4,2,3]}"));
            var reward = CityTests.Go("Reward");
            reward.SetActive(false);
            // The reward popup starts inactive so its quantity text and button image are set
            // before it wakes.
            Add<City.QuestionRewardPopup>(reward, ("quantityText", CityTests.Go("Quantity", reward.transform).AddComponent<TMPro.TextMeshProUGUI>()),
                ("btnImage", CityTests.Go("Button", reward.transform).AddComponent<Image>()));
            reward.SetActive(true);
            StandIn.Frame();
            // Four tutorial banners in order. Each must show the "Tutorial Faro" message for its
            // index and is closed after a second. Until checks the condition before the loop moves
            // on, so the lambda reads the current i.
            for (int i = 0; i < 4; i++)
            {
                Assert.True(Until(() => BannerText() == Message("Tutorial Faro", i), 15f));
                StandIn.Run(1f);
                Banner._Instance.CloseBanner();
            }

            // Question21 ends with the answer options loaded, the first one being "Visionaria".
            Assert.True(Until(() => Question21.instance.answerOptions[0] == "Visionaria"));
        }
    }
}
