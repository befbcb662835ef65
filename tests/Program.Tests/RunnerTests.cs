/*
 * Plays three runner minigames frame by frame: the taxi driver, an older lane runner driven by
 * ConductionGameManager and Conduction.Character, and UrbanKeeper, where a character catches items
 * thrown from buildings. Each test assembles its scene from bare GameObjects kept inactive until
 * their serialized fields are set, so Awake sees complete wiring, then drives it with keys, axes
 * and OnTriggerEnter messages sent through StandIn. Trigger builds pickups and obstacles that
 * react to the "Player" tag. The tests check speed, distance, money, lives and the end panel, and
 * for the taxi and UrbanKeeper also that the best score reaches GameData and the server account.
 */
using System.Linq;
using System.Collections.Generic;
using Conduction;
using Example;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs J1–J3: the taxi runners and UrbanKeeper.
    /// </summary>
    public class RunnerTests : GameTest
    {
        /// <summary>
        /// Builds a box-collider trigger whose component reacts to the "Player" tag, with a child
        /// "Model" renderer; it stays inactive while the tag is set, and tests send it
        /// OnTriggerEnter with the taxi's collider instead of waiting for physics contact.
        /// </summary>
        static GameObject Trigger<T>(string name) where T : TagColliderTriggerer
        {
            var go = new GameObject(name, typeof(BoxCollider));
            go.SetActive(false);
            LoginScene.Set(go.AddComponent<T>(), "triggererTag", "Player");
            new GameObject("Model", typeof(MeshRenderer)).transform.SetParent(go.transform, false);
            go.SetActive(true);
            return go;
        }

        [Fact]
        public void TaxiStartsOnFirstLaneInputCountsDistanceAndEndsOnTheSecondHit()
        {
            // The account gets a saved personalization so game data loads, then the "Conduction"
            // scene is loaded and given one frame to become active.
            SignInWithGameData();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Conduction");
            StandIn.Frame();

            // The counters are bound to the frame's money and tally texts before the root
            // activates, so the UI manager wakes with them in place.
            var (f, ui) = MinigameTests.BuildFrame<TaxiDriverUIManager>(MiniGameType.Conduction);
            LoginScene.Set(ui, "money", MinigameTests.Counter("money", f.Money));
            ui.distance = MinigameTests.Counter("distance", f.Tally);
            f.Root.SetActive(true);

            // The tile prefab stays inactive and is the spawner's only prefab; its child trigger
            // carries TileBehaviour.
            var tile = new GameObject("Tile");
            tile.SetActive(false);
            var tileTrigger = new GameObject("Tile Trigger", typeof(BoxCollider));
            tileTrigger.transform.SetParent(tile.transform, false);
            tileTrigger.AddComponent<TileBehaviour>();
            var world = new GameObject("World", typeof(WorldManager));
            world.SetActive(false);
            var spawner = world.AddComponent<TileSpawner>();
            spawner.prefabs = new List<SpawnerAssetInfo> { new SpawnerAssetInfo("Tile", tile, 1) };
            // initializeOnAwake makes the spawner set up the track when the world object
            // activates.
            LoginScene.Set(spawner, "initializeOnAwake", true);
            world.SetActive(true);

            // The taxi is tagged "Player" so every Trigger reacts to it, and stays inactive while
            // its movement, effects and camera are wired.
            var taxiObject = new GameObject("Taxi", typeof(BoxCollider), typeof(Cinemachine.CinemachineImpulseSource)) { tag = "Player" };
            taxiObject.SetActive(false);
            new GameObject("Body", typeof(MeshRenderer)).transform.SetParent(taxiObject.transform, false);
            var camera = new GameObject("VCam", typeof(Cinemachine.CinemachineVirtualCamera));
            new GameObject("Body", typeof(Cinemachine.CinemachineTransposer)).transform.SetParent(camera.transform, false);
            LoginScene.Set(taxiObject.AddComponent<FOVController>(), "virtualCam", camera.GetComponent<Cinemachine.CinemachineVirtualCamera>());
            var effects = taxiObject.AddComponent<TaxiEffects>();
            LoginScene.Set(effects, "coinEffectPivot", taxiObject.transform);
            LoginScene.Set(effects, "escapeSmoke", new[] { new GameObject("Smoke", typeof(ParticleSystem)).GetComponent<ParticleSystem>() });
            LoginScene.Set(effects, "crash", new GameObject("Crash", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            LoginScene.Set(effects, "damaged", new GameObject("Damaged", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            var movement = taxiObject.AddComponent<TaxiMovement>();
            // EaseInOut from (0, 1) to (1, 1) gives a flat curve of 1, so acceleration comes only
            // from a magnitude of 1 over 10 seconds.
            LoginScene.Set(movement, "accelerationCurve", AnimationCurve.EaseInOut(0, 1, 1, 1));
            LoginScene.Set(movement, "accelerationMagnitude", 1f);
            LoginScene.Set(movement, "accelerationDuration", 10f);
            LoginScene.Set(movement, "curveCar", AnimationCurve.EaseInOut(0, 0, 1, 1));
            var taxi = taxiObject.AddComponent<TaxiManager>();
            taxiObject.SetActive(true);

            var game = new GameObject("Game Manager");
            game.SetActive(false);
            game.AddComponent<TaxiDriverPauseHandler>();
            game.AddComponent<TaxiDriverGameManager>();
            game.SetActive(true);
            // After one frame with the game manager running, the taxi must still be stopped and
            // wait for input.
            StandIn.Frame();
            Assert.True(movement.PisStopped);

            // The first lane key starts the run: the UI records the first move and the taxi starts
            // moving.
            Press(KeyCode.RightArrow);
            Assert.True(ui._FirstMoveMade);
            Assert.False(movement.PisStopped);
            StandIn.Run(0.6f);
            // The taxi settles at x 2.25, and a further right press leaves it there, so 2.25 is
            // the rightmost position it can reach.
            Press(KeyCode.RightArrow);
            StandIn.Run(0.5f);
            Assert.Equal(2.25f, taxiObject.transform.localPosition.x, 2);
            Press(KeyCode.RightArrow);
            StandIn.Run(0.5f);
            Assert.Equal(2.25f, taxiObject.transform.localPosition.x, 2);

            // Distance is measured over one plain second, then over one second after the speed
            // boost; the boosted gain must be over three times the plain one.
            Assert.True(Until(() => ui.distance._CountTotal >= 2));
            float before = movement.PtraveledDistance;
            StandIn.Run(1f);
            float plain = movement.PtraveledDistance - before;
            StandIn.Send(Trigger<SpeedPowerUp>("Boost"), "OnTriggerEnter", taxiObject.GetComponent<Collider>());
            before = movement.PtraveledDistance;
            StandIn.Run(1f);
            Assert.True(movement.PtraveledDistance - before > 3f * plain);

            float speed = movement.Pspeed;
            var oil = Trigger<Oil>("Oil");
            oil.transform.GetChild(0).gameObject.AddComponent<Animator>();
            oil.transform.GetChild(0).gameObject.AddComponent<AudioSource>();
            LoginScene.Set(oil.GetComponent<Oil>(), "animator", oil.GetComponentInChildren<Animator>());
            LoginScene.Set(oil.GetComponent<Oil>(), "audio", oil.GetComponentInChildren<AudioSource>());
            StandIn.Send(oil, "OnTriggerEnter", taxiObject.GetComponent<Collider>());
            // Oil must cut the current speed to below half at once, on the same call.
            Assert.True(movement.Pspeed < speed / 2f);

            // A coin adds one to the money, shown with a trailing space as "1 ".
            StandIn.Send(Trigger<Coin>("Coin"), "OnTriggerEnter", taxiObject.GetComponent<Collider>());
            Assert.Equal("1 ", f.Money.text);
            Assert.Equal(1, Money.Pinstance.Pmoney);

            var life = taxiObject.GetComponent<TaxiLife>();
            // The first obstacle stops the taxi and leaves one hit to die; the taxi must move
            // again within 8 seconds.
            StandIn.Send(Trigger<Conduction.Obstacle>("Obstacle"), "OnTriggerEnter", taxiObject.GetComponent<Collider>());
            Assert.True(movement.PisStopped);
            Assert.Equal(1, life.PhitsToDie);
            Assert.True(Until(() => !movement.PisStopped, 8f));

            // The best distance is read before the second hit, which ends the run and must store
            // that value in GameData and send it as the account's "Conduction" score.
            int best = ui.distance._CountTotal;
            StandIn.Send(Trigger<Conduction.Obstacle>("Obstacle 2"), "OnTriggerEnter", taxiObject.GetComponent<Collider>());
            Assert.Equal(0, life.PhitsToDie);
            Assert.True(f.End.gameObject.activeSelf);
            Assert.Equal(best, GameData.Current._MaxConductionKilometers);
            Assert.True(Until(() => Server.FindAccount("player@example.com").Scores.GetValueOrDefault("Conduction") == best));
        }

        /// <summary>
        /// Creates a UI panel under the parent and sets it active or inactive as asked.
        /// </summary>
        static GameObject Panel(string name, Transform parent, bool active = true)
        {
            var go = MinigameTests.Ui(name, parent);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// The canvas stays inactive until every UI field is set; the six text fields sit under the
        /// HUD with their field names, so "Panels/HUD/scoreHUD" finds them later.
        /// </summary>
        [Fact]
        public void OlderRunnerChangesLanesSpeedsUpScoresDistanceAndEndsOnTheSecondHit()
        {
            SignIn();
            var canvas = new GameObject("Canvas", typeof(Canvas));
            canvas.SetActive(false);
            var panels = Panel("Panels", canvas.transform);
            var hud = Panel("HUD", panels.transform);
            hud.tag = "Base";
            Panel("Instructions", panels.transform, false).AddComponent<InstructionsPanel>();
            var countdown = Panel("Countdown", panels.transform);
            MinigameTests.Ui<TMPro.TextMeshProUGUI>("Count", countdown.transform);
            var end = Panel("End", panels.transform);
            var ui = canvas.AddComponent<TheUIManager>();
            LoginScene.Set(ui, "countDown", false);
            LoginScene.Set(ui, "countdownPanel", countdown);
            LoginScene.Set(ui, "stopPanel", Panel("Stop", panels.transform));
            LoginScene.Set(ui, "pauseBtn", MinigameTests.Ui<UnityEngine.UI.Button>("Pause", hud.transform));
            LoginScene.Set(ui, "continueBtn", Panel("Continue", end.transform));
            LoginScene.Set(ui, "endPanel", end);
            foreach (var field in new[] { "coinsHUD", "coinsStop", "coinsEnd", "scoreHUD", "scoreStop", "scoreEnd" })
            {
                LoginScene.Set(ui, field, MinigameTests.Ui<TMPro.TextMeshProUGUI>(field, hud.transform));
            }
            canvas.SetActive(true);

            // The car is tagged "Player" and has a box collider of 1 by 1 by 3; xValue 3 sets the
            // lane offset the test expects at x ±3.
            var car = new GameObject("Car", typeof(BoxCollider), typeof(CharacterController)) { tag = "Player" };
            car.SetActive(false);
            new GameObject("Body", typeof(MeshRenderer)).transform.SetParent(car.transform, false);
            car.GetComponent<BoxCollider>().size = new Vector3(1, 1, 3);
            var camera = new GameObject("VCam", typeof(Cinemachine.CinemachineVirtualCamera));
            new GameObject("Body", typeof(Cinemachine.CinemachineTransposer), typeof(Cinemachine.CinemachineBasicMultiChannelPerlin)).transform.SetParent(camera.transform, false);
            LoginScene.Set(car.AddComponent<CharacterLife>(), "vCamera", camera.GetComponent<Cinemachine.CinemachineVirtualCamera>());
            var character = car.AddComponent<Conduction.Character>();
            LoginScene.Set(character, "xValue", 3f);
            LoginScene.Set(character, "initialSpeedDodge", 10f);
            LoginScene.Set(character, "curveCar", AnimationCurve.EaseInOut(0, 0, 1, 1));
            car.SetActive(true);

            var game = new GameObject("Game Manager", typeof(Cinemachine.CinemachineImpulseSource));
            game.SetActive(false);
            LoginScene.Set(game.AddComponent<FOVController>(), "virtualCam", camera.GetComponent<Cinemachine.CinemachineVirtualCamera>());
            var touchToStart = new GameObject("Touch To Start");
            touchToStart.SetActive(false);
            // The touch-to-start panel starts hidden; the game manager is expected to show it
            // within half a second with no distance travelled.
            LoginScene.Set(game.AddComponent<ConductionGameManager>(), "touchToStartPanels", new[] { touchToStart });
            game.SetActive(true);
            StandIn.Run(0.5f);
            Assert.True(touchToStart.activeSelf);
            Assert.Equal(0f, character.PdistanceTraveled);

            // The first right press hides the touch-to-start panel and starts the run; the lane
            // changes are then checked on Side and on x at ±3 to one decimal.
            Press(KeyCode.RightArrow);
            Assert.False(touchToStart.activeSelf);
            StandIn.Run(1f);
            Press(KeyCode.RightArrow);
            StandIn.Run(1f);
            Assert.Equal(Side.Rigth, character.Side);
            Assert.Equal(3f, car.transform.position.x, 1);
            Press(KeyCode.LeftArrow);
            Press(KeyCode.LeftArrow);
            StandIn.Run(1f);
            Assert.Equal(Side.Left, character.Side);
            Assert.Equal(-3f, car.transform.position.x, 1);
            // Speed must have passed 22 and distance 60 by this point.
            Assert.True(character.Pspeed > 22f && character.PdistanceTraveled > 60f);
            var score = ui.transform.Find("Panels/HUD/scoreHUD").GetComponent<TMPro.TextMeshProUGUI>();
            // The HUD score must be a nonzero even number of metres: "2 m" and "64 m" match, "0 m"
            // and "63 m" do not.
            Assert.Matches("^[1-9][0-9]*[02468] m$|^[2468] m$", score.text);

            // An "Obstacle" tag is enough for the car to react; the hit sets speed to 0 and
            // disables that obstacle's collider.
            var obstacle = new GameObject("Obstacle", typeof(BoxCollider)) { tag = "Obstacle" };
            StandIn.Send(car, "OnTriggerEnter", obstacle.GetComponent<Collider>());
            Assert.Equal(0f, character.Pspeed);
            Assert.False(obstacle.GetComponent<Collider>().enabled);
            // After 2.1 seconds one life is gone, speed is back between 20 and 20.5, and the end
            // panel is still hidden, so the first hit does not end the run.
            StandIn.Run(2.1f);
            Assert.Equal(0, character.Plife.Plifes);
            Assert.InRange(character.Pspeed, 20f, 20.5f);
            Assert.False(end.activeSelf);

            StandIn.Run(4.5f);
            // The second hit ends the run: the end panel shows, the car is dead and the end score
            // copies the HUD score.
            StandIn.Send(car, "OnTriggerEnter", new GameObject("Obstacle 2", typeof(BoxCollider)) { tag = "Obstacle" }.GetComponent<Collider>());
            Assert.True(end.activeSelf);
            Assert.True(character.PisDead);
            Assert.Equal(score.text, ui.transform.Find("Panels/HUD/scoreEnd").GetComponent<TMPro.TextMeshProUGUI>().text);
        }

        [Fact]
        public void UrbanKeeperStartsOnFirstMovePaysCatchesByStageAndEndsAtZeroLives()
        {
            // The life counter's countSume is set to -1 before it is given to the UI manager; the
            // hearts parent shows one image per life left.
            SignInWithGameData();
            var (f, ui) = MinigameTests.BuildFrame<UrbanKeeper.UrbanKeeperUIManager>(MiniGameType.UrbanKeeper);
            LoginScene.Set(ui, "money", MinigameTests.Counter("money", f.Money));
            LoginScene.Set(ui, "level", MinigameTests.Counter("level", f.Tally));
            var life = MinigameTests.Counter("life", f.Lives);
            LoginScene.Set(life, "countSume", -1);
            LoginScene.Set(ui, "life", life);
            LoginScene.Set(ui, "heartsParent", f.Hearts);
            f.Root.SetActive(true);

            var managerObject = new GameObject("Manager");
            managerObject.SetActive(false);
            var manager = managerObject.AddComponent<UrbanKeeper.Manager>();
            var pools = new List<Transform>();
            // Each item kind gets an inactive prefab whose sprite is named after the kind and a
            // pool transform; the manager's fields are the kind and its plural with "s", which for
            // antiquity is "antiquitys".
            foreach (var kind in new[] { "succulent", "tulip", "pie", "jar", "basket", "bottle", "baffle", "antiquity" })
            {
                var prefab = new GameObject(kind, typeof(SpriteRenderer), typeof(BoxCollider2D));
                prefab.SetActive(false);
                prefab.GetComponent<SpriteRenderer>().sprite = new Sprite { name = kind };
                prefab.AddComponent<UrbanKeeper.Item>();
                var pool = new GameObject(kind + "s").transform;
                pools.Add(pool);
                LoginScene.Set(manager, kind, prefab);
                LoginScene.Set(manager, kind == "antiquity" ? "antiquitys" : kind + "s", pool);
            }
            var builds = new GameObject("Builds").transform;
            // Five buildings stand 3 units apart at x 0, 3, 6, 9 and 12, each with one window
            // combination of two windows at heights 4 and 5 and a limit of 15.
            for (int i = 0; i < 5; i++)
            {
                var build = new GameObject("Build " + i);
                build.SetActive(false);
                build.transform.SetParent(builds, false);
                build.transform.localPosition = new Vector3(3 * i, 0, 0);
                var windows = new GameObject("Windows").transform;
                windows.SetParent(build.transform, false);
                for (int w = 0; w < 2; w++)
                {
                    var window = new GameObject("Window " + w, typeof(SpriteRenderer));
                    window.GetComponent<SpriteRenderer>().sprite = new Sprite();
                    window.transform.SetParent(windows, false);
                    window.transform.localPosition = new Vector3(0, 4 + w, 0);
                }
                var combination = new UrbanKeeper.Combination();
                LoginScene.Set(combination, "windows", windows);
                var component = build.AddComponent<UrbanKeeper.Build>();
                LoginScene.Set(component, "combinations", new List<UrbanKeeper.Combination> { combination });
                LoginScene.Set(component, "limit", 15);
                build.SetActive(true);
            }
            // The floor is tagged "Floor" so that an item touching it costs a life; each renderer
            // gets a material built from a null shader.
            var floor = new GameObject("Floor", typeof(SpriteRenderer), typeof(BoxCollider2D)) { tag = "Floor" };
            floor.GetComponent<BoxCollider2D>().size = new Vector2(20, 1);
            var background = new GameObject("Background", typeof(SpriteRenderer));
            var backBuilds = new GameObject("Back Builds", typeof(SpriteRenderer));
            foreach (var renderer in new[] { floor, background, backBuilds })
            {
                renderer.GetComponent<SpriteRenderer>().material = new Material((Shader)null);
            }
            LoginScene.Set(manager, "builds", builds);
            LoginScene.Set(manager, "floorSpriteRenderer", floor.GetComponent<SpriteRenderer>());
            LoginScene.Set(manager, "backgroundSpriteRenderer", background.GetComponent<SpriteRenderer>());
            LoginScene.Set(manager, "backBuildsSpriteRenderer", backBuilds.GetComponent<SpriteRenderer>());
            LoginScene.Set(manager, "speed", 1f);
            LoginScene.Set(manager, "platform", f.Portrait);
            LoginScene.Set(manager, "pcRestriction", new GameObject("Restriction", typeof(RectTransform)).GetComponent<RectTransform>());

            // The avatar root stays inactive and its Character does not load on awake; the boy
            // holds the Move component, and the catcher collider with Laucher hangs under the
            // rigidbody body.
            var avatars = new GameObject("Avatars");
            avatars.SetActive(false);
            var character = avatars.AddComponent<Character>();
            LoginScene.Set(character, "loadOnAwake", false);
            LoginScene.Set(character, "materialsConfigurations", new Utilities.MaterialsConfigurations());
            var body = new GameObject("Body", typeof(Rigidbody2D));
            body.transform.SetParent(avatars.transform, false);
            var boy = new GameObject("Boy", typeof(Animator));
            boy.transform.SetParent(body.transform, false);
            var portalParent = new GameObject("Portal Pivot").transform;
            portalParent.SetParent(boy.transform, false);
            var portal = new GameObject("Portal").transform;
            portal.SetParent(portalParent, false);
            var catcher = new GameObject("Portal Collider", typeof(CapsuleCollider2D));
            catcher.transform.SetParent(body.transform, false);
            catcher.AddComponent<UrbanKeeper.Laucher>();
            var move = boy.AddComponent<UrbanKeeper.Move>();
            LoginScene.Set(move, "speed", 4f);
            LoginScene.Set(move, "limit", 5f);
            LoginScene.Set(move, "rigidbody", body.GetComponent<Rigidbody2D>());
            LoginScene.Set(move, "collider", catcher.GetComponent<Collider2D>());
            LoginScene.Set(move, "portal", portal);
            foreach (var other in new[] { "girl", "robot" })
            {
                var avatar = new GameObject(other);
                avatar.transform.SetParent(avatars.transform, false);
                LoginScene.Set(character, other, avatar);
            }
            LoginScene.Set(character, "boy", boy);
            LoginScene.Set(manager, "character", character);
            managerObject.SetActive(true);
            avatars.SetActive(true);
            // After one frame the instructions show and the manager has not started moving.
            StandIn.Frame();
            Assert.True(f.Instructions.gameObject.activeSelf);
            Assert.False(manager.Pmove);

            // One frame of right axis input starts the game; the axis goes back to 0 straight
            // after so the character does not keep walking.
            StandIn.SetAxis("Horizontal", 1f);
            StandIn.Frame();
            StandIn.SetAxis("Horizontal", 0f);
            Assert.True(manager.Pmove && ui._FirstMoveMade);
            Assert.False(f.Instructions.gameObject.activeSelf);

            // Finds the first item in any pool that is falling with a simulated Rigidbody2D, the
            // item currently in the air.
            UrbanKeeper.Item Thrown() => pools.SelectMany(p => p.GetComponentsInChildren<UrbanKeeper.Item>()).FirstOrDefault(i => i.isFalling && i.GetComponent<Rigidbody2D>() != null && i.GetComponent<Rigidbody2D>().simulated);
            Assert.True(Until(() => Thrown() != null));
            var item = Thrown();
            // The first item falls from building 0, within 0.25 units of it along x.
            Assert.InRange(item.transform.position.x - builds.GetChild(0).position.x, -0.25f, 0.25f);
            // Sending the item's collider to the catcher counts a catch; at stage 0 it pays 2.
            StandIn.Send(catcher, "OnTriggerEnter2D", item.GetComponent<Collider2D>());
            Assert.Equal(2, Money.Pinstance.Pmoney);
            Assert.Equal("2 ", f.Money.text);

            // Once the level counter reads "1 ", the row has shifted 3 to the left, so building 1
            // sits at local x 0 and throws the next item.
            Assert.True(Until(() => f.Tally.text == "1 ", 15f));
            Assert.Equal(0f, builds.GetChild(1).localPosition.x, 3);
            Assert.True(Until(() => Thrown() != null, 15f));
            item = Thrown();
            Assert.InRange(item.transform.position.x - builds.GetChild(1).position.x, -0.25f, 0.25f);
            StandIn.Send(catcher, "OnTriggerEnter2D", item.GetComponent<Collider2D>());
            // The total rises from 2 to 6, so a catch at stage 1 pays 4.
            Assert.Equal(6, Money.Pinstance.Pmoney);

            // Three items touching the floor remove one heart each, leaving 2, 1 and then 0 heart
            // images.
            for (int lives = 3; lives > 0; lives--)
            {
                Assert.True(Until(() => Thrown() != null, 15f));
                StandIn.Send(Thrown().gameObject, "OnTriggerEnter2D", floor.GetComponent<Collider2D>());
                Assert.Equal(lives - 1, f.Hearts.GetComponentsInChildren<UnityEngine.UI.Image>().Length);
            }
            Assert.True(f.End.gameObject.activeSelf);
            Assert.False(manager.Pmove);
            Assert.Equal("2 ", f.Tally.text);
            // Two shifts of −3 take the row from 0, 3, 6, 9, 12 to 9, −3, 0, 3, 6: building 0 has
            // moved from the left end to the right end.
            Assert.Equal(new[] { 9f, -3f, 0f, 3f, 6f }, Enumerable.Range(0, 5).Select(i => builds.GetChild(i).localPosition.x));
            // The two buildings passed are stored in GameData and sent as the account's
            // "UrbanKeeper" score.
            Assert.Equal(2, GameData.Current._MaxBuildingsPassed);
            Assert.True(Until(() => Server.FindAccount("player@example.com").Scores.GetValueOrDefault("UrbanKeeper") == 2));
        }
    }
}
