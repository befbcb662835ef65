/*
 * Builds minigame scenes from code and drives them through simulated input to check the shared
 * minigame frame, the end-screen rankings, Flappy and TowerBlox. BuildFrame creates the portrait
 * roots, the canvas panels and the UI manager's modules under an inactive root. BuildFlappy and
 * BuildTowerBlox then add each game's counters and game manager before activating. Each component
 * is created on an inactive object and its private fields are set through LoginScene.Set before
 * activation, so Unity's Awake and OnEnable see the wired values. Tests sign in, play through
 * taps, key presses and sent collision or trigger messages, then check HUD text, pause state and
 * the scores stored on Server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Example;
using Flappy;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs I1–I4: the minigame frame, the end screen rankings, Flappy and TowerBlox.
    /// </summary>
    public class MinigameTests : GameTest
    {
        /// <summary>What a minigame scene's UI holds: the portrait roots, the canvas with the UI manager and its panels.</summary>
        public class Frame
        {
            public GameObject Root, Canvas, Hearts;
            public MultiplatformPortrait Portrait;
            /// <summary>
            /// Friends and World are ranking panels of eleven slots each, built by Ranking; End is
            /// the panel that holds both of them.
            /// </summary>
            public RectTransform Instructions, Pause, End, Friends, World;
            public Button PauseBtn, ResumeBtn, ExitBtn, EndExitBtn, FriendsTab, WorldTab;
            public TimerPanel Countdown;
            public TextMeshProUGUI Money, Tally, Lives;
        }

        /// <summary>
        /// Creates T without running any constructor, so every field starts at its default and only
        /// moduleName and the listed fields are set. Pairs are applied in order, so a repeated
        /// field name keeps the last value.
        /// </summary>
        internal static T Module<T>(string name, params (string field, object value)[] fields)
        {
            var module = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            LoginScene.Set(module, "moduleName", name);
            foreach (var (field, value) in fields)
            {
                LoginScene.Set(module, field, value);
            }
            return module;
        }

        /// <summary>
        /// Every UI object gets a RectTransform before the extra components. SetParent with
        /// worldPositionStays false keeps the new object's local position, rotation and scale under
        /// the parent.
        /// </summary>
        internal static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            go.transform.SetParent(parent, false);
            return go;
        }

        internal static T Ui<T>(string name, Transform parent) where T : Component => Ui(name, parent, typeof(T)).GetComponent<T>();

        /// <summary>
        /// The money, tally and life counters each step by countSume with an empty unit, and the
        /// tests read the labels back as the number followed by a space, such as "7 ".
        /// </summary>
        public static CounterModule Counter(string name, TextMeshProUGUI label) =>
            Module<CounterModule>(name, ("countSume", 1), ("unitOfMeasurement", ""), ("labels", new[] { label }));

        /// <summary>
        /// Builds a ranking panel with a Content child holding RankingSlot objects, each wired to
        /// its own background, medal and text children. None of the four background colors is
        /// white, which lets the end-screen test pick out exactly one slot by a white background.
        /// </summary>
        static RectTransform Ranking(string name, Transform parent)
        {
            var panel = Ui(name, parent).GetComponent<RectTransform>();
            var content = Ui("Content", panel.transform);
            // Eleven slots are made, so slots[0] is the first row the end-screen test waits on.
            for (int i = 0; i < 11; i++)
            {
                var slot = Ui<RankingSlot>("Slot " + i, content.transform);
                LoginScene.Set(slot, "backgroundImage", Ui<Image>("Background", slot.transform));
                LoginScene.Set(slot, "medalImage", Ui<Image>("Medal", slot.transform));
                LoginScene.Set(slot, "posTxt", Ui<TextMeshProUGUI>("Pos", slot.transform));
                LoginScene.Set(slot, "nicknameTxt", Ui<TextMeshProUGUI>("Nickname", slot.transform));
                LoginScene.Set(slot, "scoreTxt", Ui<TextMeshProUGUI>("Score", slot.transform));
                LoginScene.Set(slot, "backgroundColors", new[] { new Color(1, 1, 0, 1), new Color(.5f, .5f, .5f, 1), new Color(1, 0, 0, 1), new Color(0, 0, 1, 1) });
                LoginScene.Set(slot, "medalSprites", new Sprite[4]);
                LoginScene.Set(slot, "backgroundPlayerSprite", new Sprite());
            }
            return panel;
        }

        /// <summary>
        /// Builds the portrait roots and the PC canvas with a UI manager of type <typeparamref name="TUi"/>; the
        /// root stays inactive so the caller can add the game's objects before activating.
        /// </summary>
        public static (Frame, TUi) BuildFrame<TUi>(MiniGameType game) where TUi : PauseableMinigameUIManager
        {
            var f = new Frame { Root = new GameObject("Minigame") };
            // The root stays inactive, so components added below it get no Awake until the caller
            // activates it after adding the game's own objects.
            f.Root.SetActive(false);
            var pc = new GameObject("PC");
            pc.transform.SetParent(f.Root.transform, false);
            // Each portrait root gets its own MainCamera-tagged camera; the PC and mobile roots
            // are then handed to MultiplatformPortrait.
            new GameObject("PC Camera", typeof(Camera)) { tag = "MainCamera" }.transform.SetParent(pc.transform, false);
            var mobile = new GameObject("Mobile");
            mobile.transform.SetParent(f.Root.transform, false);
            new GameObject("Mobile Camera", typeof(Camera)) { tag = "MainCamera" }.transform.SetParent(mobile.transform, false);
            f.Canvas = Ui("PC Canvas", pc.transform, typeof(Canvas));
            var ui = f.Canvas.AddComponent<TUi>();
            f.Portrait = f.Root.AddComponent<MultiplatformPortrait>();
            LoginScene.Set(f.Portrait, "pcRoot", pc);
            LoginScene.Set(f.Portrait, "mobileRoot", mobile);

            var panels = Ui("Panels", f.Canvas.transform).transform;
            var hud = Ui("HUD", panels);
            // The HUD carries the "Base" tag, the same tag TowerBlox gives its platform.
            hud.tag = "Base";
            f.Money = Ui<TextMeshProUGUI>("Money", hud.transform);
            f.Tally = Ui<TextMeshProUGUI>("Tally", hud.transform);
            f.Lives = Ui<TextMeshProUGUI>("Lives", hud.transform);
            f.PauseBtn = Ui<Button>("Pause Btn", hud.transform);
            f.Hearts = Ui("Hearts", hud.transform);
            // Three heart images. The Flappy test expects one fewer Image under Hearts after each
            // hit, going from 3 to 2, 1 and 0.
            for (int i = 0; i < 3; i++)
            {
                Ui<Image>("Heart " + i, f.Hearts.transform);
            }

            f.Instructions = Ui("Instructions Panel", panels).GetComponent<RectTransform>();
            f.Pause = Ui("Pause Panel", panels).GetComponent<RectTransform>();
            f.ResumeBtn = Ui<Button>("Continue Btn", f.Pause);
            f.ExitBtn = Ui<Button>("Salir Btn", f.Pause);
            var objective = Ui<TextMeshProUGUI>("Objective", f.Pause);
            f.Countdown = Ui("Countdown Panel", panels, typeof(TimerPanel)).GetComponent<TimerPanel>();
            Ui<TextMeshProUGUI>("Count", f.Countdown.transform);

            f.End = Ui("End Panel", panels).GetComponent<RectTransform>();
            // The buttons are found by name, and the exit and the two unactive ranking tabs are
            // fetched back below with the same strings.
            foreach (var name in new[] { "Result Btn Active", "Ranking Friends Btn Active", "Ranking World Btn Active", "Result Btn Unactive", "Ranking Friends Btn Unactive", "Ranking World Btn Unactive", "Exit Btn", "Share Btn" })
            {
                Ui<Button>(name, f.End);
            }
            foreach (var name in new[] { "Exit Btn First Pos", "Shate Btn First Pos", "Exit Btn Second Pos", "Share Btn Second Pos" })
            {
                Ui(name, f.End);
            }
            f.EndExitBtn = f.End.Q<Button>("Exit Btn");
            f.FriendsTab = f.End.Q<Button>("Ranking Friends Btn Unactive");
            f.WorldTab = f.End.Q<Button>("Ranking World Btn Unactive");
            var result = Ui("Result", f.End).GetComponent<RectTransform>();
            f.Friends = Ranking("Friends", f.End);
            f.World = Ranking("World", f.End);

            // Each module is created by Module with only the fields the UI manager needs here. The
            // ranking module gets the game type and the end, result, friends and world panels so
            // it can fill the tabs for the right minigame.
            LoginScene.Set(ui, "panelsModule", Module<TurnOffPanelsModule>("panels", ("panelsParent", (RectTransform)panels)));
            LoginScene.Set(ui, "ranking", Module<RankingModule>("ranking", ("minigameName", game), ("endPanel", f.End), ("resultPanel", result), ("friendsPanel", f.Friends), ("worldPanel", f.World)));
            LoginScene.Set(ui, "soundModule", new SoundsModule("sound"));
            LoginScene.Set(ui, "endExitBtn", f.EndExitBtn);
            LoginScene.Set(ui, "pause", Module<PauseModule>("pause", ("_panel", f.Pause), ("pauseBtn", f.PauseBtn), ("objectiveTextField", objective), ("objectiveText", "Go")));
            // The countdown runs three ticks of one second, about 3 s, which is why the tests
            // allow up to 5 s for the pause to clear after Resume.
            LoginScene.Set(ui, "countdown", Module<TimerModule>("countdown", ("panel", f.Countdown), ("secondsBetweenTicks", 1f), ("ticksCount", 3), ("unitOfMesurement", "")));
            LoginScene.Set(ui, "instructions", Module<InstructionsModule>("instructions", ("panel", f.Instructions)));
            return (f, ui);
        }

        /// <summary>The Flappy scene: the frame, the game manager and the bird.</summary>
        static (Frame, FlappyBirdUIManager, FBGameManager, FBPlayer) BuildFlappy(float progressionTimer = 1000f)
        {
            var (f, ui) = BuildFrame<FlappyBirdUIManager>(MiniGameType.FlappyBird);
            // Flappy adds money, wall and life counters on top of the shared frame, plus the
            // hearts parent.
            LoginScene.Set(ui, "money", Counter("money", f.Money));
            LoginScene.Set(ui, "wall", Counter("wall", f.Tally));
            var life = Counter("life", f.Lives);
            // The life counter steps by -1 while the others step by +1.
            LoginScene.Set(life, "countSume", -1);
            LoginScene.Set(ui, "life", life);
            LoginScene.Set(ui, "heartsParent", f.Hearts);
            // The frame is activated before the game manager exists, so the UI manager is awake
            // when the manager looks up its portrait.
            f.Root.SetActive(true);

            var managerObject = new GameObject("FB Game Manager");
            // The manager stays inactive while its fields are set, so its startup code reads the
            // curves, widths and materials given here.
            managerObject.SetActive(false);
            var manager = managerObject.AddComponent<FBGameManager>();
            LoginScene.Set(manager, "uIManager", f.Portrait);
            LoginScene.Set(manager, "floorMaterial", new Material((Shader)null));
            // The progression test reads _VelX back from these two materials.
            LoginScene.Set(manager, "ceilingMaterial", new Material((Shader)null));
            LoginScene.Set(manager, "progressionCurve", AnimationCurve.EaseInOut(0, 0, 1, 1));
            LoginScene.Set(manager, "ADSR", AnimationCurve.EaseInOut(0, 0, 1, 1));
            // Defaults to 1000; the progression test passes 1 and then waits up to 5 s for
            // _ProgressionValue to rise above zero.
            LoginScene.Set(manager, "progressionTimer", progressionTimer);
            LoginScene.Set(manager, "progressionCaps", new Vector2(2f, 10f));
            LoginScene.Set(manager, "difficultyIncreaseRate", 0.5f);
            LoginScene.Set(manager, "difficultyStepDuration", 0.5f);
            LoginScene.Set(manager, "floorWidth", 4f);
            LoginScene.Set(manager, "ceilingWidth", 8f);
            managerObject.SetActive(true);

            // The bird is tagged "Player", which is the triggerTag given to the coin in the Flappy
            // test.
            var bird = new GameObject("Bird", typeof(SpriteRenderer), typeof(BoxCollider2D)) { tag = "Player" };
            bird.SetActive(false);
            var player = bird.AddComponent<FBPlayer>();
            new GameObject("Die VFX", typeof(ParticleSystem)).transform.SetParent(bird.transform, false);
            LoginScene.Set(player, "upReference", bird.transform);
            LoginScene.Set(player, "jumpForce", 5f);
            bird.SetActive(true);
            // One frame lets the newly activated components run their first update before the
            // tests start sending input.
            StandIn.Frame();
            return (f, ui, manager, player);
        }

        static GameObject SpawnObstacle()
        {
            // The Obstacle component is added while the object is inactive, so its
            // progressionFactor is set before it wakes.
            var obstacle = new GameObject("Obstacle", typeof(BoxCollider2D));
            obstacle.SetActive(false);
            LoginScene.Set(obstacle.AddComponent<Obstacle>(), "progressionFactor", 1f);
            obstacle.SetActive(true);
            return obstacle;
        }

        /// <summary>Leaves a minigame by its pause and exit buttons and waits for the city.</summary>
        internal static void ExitToCity(Frame f)
        {
            // Exit is reached through the pause panel. The wait allows up to 15 s for the city
            // scene to become active and for Loading to stop playing.
            f.PauseBtn.StandInClick();
            f.ExitBtn.StandInClick();
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Ulumina 1" && !Loading.isPlaying, 15f));
        }

        static void Tap()
        {
            // The button is held for one frame and released on the next, so each Tap costs two
            // frames.
            StandIn.SetMouseButton(0, true);
            StandIn.Frame();
            StandIn.SetMouseButton(0, false);
            StandIn.Frame();
        }

        [Fact]
        public void FrameShowsInstructionsStartsOnFirstMovePausesResumesAndExitsToTheCity()
        {
            SignIn();
            // Coins are read before playing, so the last assertion can check that exactly the 7
            // coins won here were added.
            int coins = Server.FindAccount("player@example.com").Coins;
            var (f, ui, manager, player) = BuildFlappy();
            Assert.True(f.Instructions.gameObject.activeSelf);
            Assert.False(ui._FirstMoveMade);
            // Before the first move the instructions are shown and the game is paused.
            Assert.True(PauseGameManager.Instance.paused);

            Tap();
            Assert.True(ui._FirstMoveMade);
            Assert.False(f.Instructions.gameObject.activeSelf);
            Assert.False(PauseGameManager.Instance.paused);

            f.PauseBtn.StandInClick();
            Assert.True(f.Pause.gameObject.activeSelf);
            Assert.True(PauseGameManager.Instance.paused);
            // Resume hides the pause panel but keeps the game paused until the countdown panel
            // finishes and hides itself.
            f.ResumeBtn.StandInClick();
            StandIn.Frame();
            Assert.False(f.Pause.gameObject.activeSelf);
            Assert.True(f.Countdown.gameObject.activeSelf);
            Assert.True(PauseGameManager.Instance.paused);
            Assert.True(Until(() => !PauseGameManager.Instance.paused, 5f));
            Assert.False(f.Countdown.gameObject.activeSelf);

            // Coins won in the game show on the HUD at once and reach the account only after
            // exiting to the city.
            manager.GainCoins(7);
            Assert.Equal("7 ", f.Money.text);
            ExitToCity(f);
            Assert.Equal(coins + 7, Server.FindAccount("player@example.com").Coins);
        }

        [Fact]
        public void ASecondFlappyGameInTheSameSessionLosesALifeOnItsFirstHit()
        {
            SignInWithGameData();
            var (f, ui, manager, player) = BuildFlappy();
            Tap();
            // The first game spawns an obstacle that never collides before leaving. The rebuilt
            // game must still take one life from 3 down to 2 on its first hit.
            SpawnObstacle();
            ExitToCity(f);

            (f, ui, manager, player) = BuildFlappy();
            Tap();
            StandIn.Send(SpawnObstacle(), "OnCollisionEnter2D", new Collision2D(player.GetComponent<Collider2D>()));
            Assert.Equal("2 ", f.Lives.text);
        }

        [Fact]
        public void FlappyTapsJumpWallsScoreCoinsPayAndHitsCostLivesUntilTheEndScreenRanksTheScore()
        {
            SignInWithGameData();
            var (f, ui, manager, player) = BuildFlappy();
            Tap();
            // After 0.7 s of play the bird's collider is enabled, and a second tap gives it an
            // upward velocity.
            StandIn.Run(0.7f);
            Assert.True(player.GetComponent<Collider2D>().enabled);
            Tap();
            Assert.True(player.GetComponent<Rigidbody2D>().velocity.y > 0f);

            var wall = new GameObject("Wall", typeof(BoxCollider2D)) { tag = "Obstacle" };
            // Each trigger with an "Obstacle"-tagged wall counts one wall, so two sends give a
            // score of 2 and the tally "2 ".
            StandIn.Send(player.gameObject, "OnTriggerEnter2D", wall.GetComponent<Collider2D>());
            StandIn.Send(player.gameObject, "OnTriggerEnter2D", wall.GetComponent<Collider2D>());
            Assert.Equal(2, manager._Score);
            Assert.Equal("2 ", f.Tally.text);

            var coin = new GameObject("Coin", typeof(BoxCollider2D));
            // The coin is configured while inactive. When the Player-tagged bird enters it, the
            // coin deactivates and adds 5 to both the HUD and Money.Pinstance.
            coin.SetActive(false);
            LoginScene.Set(coin.AddComponent<FBCoin>(), "triggerTag", "Player");
            LoginScene.Set(coin.GetComponent<FBCoin>(), "coinAmount", 5);
            coin.SetActive(true);
            StandIn.Send(coin, "OnTriggerEnter2D", player.GetComponent<Collider2D>());
            Assert.False(coin.activeSelf);
            Assert.Equal("5 ", f.Money.text);
            Assert.Equal(5, Money.Pinstance.Pmoney);

            // Three hits take lives from 3 to 2, 1 and 0. After each of the first two, the wait
            // requires the game to unpause and a different FBPlayer with an enabled collider to
            // appear.
            for (int lives = 2; lives >= 0; lives--)
            {
                // Searches again each round and takes the last active bird whose collider is
                // enabled, because a hit leaves a new bird to play on.
                var bird = UnityEngine.Object.FindObjectsOfType<FBPlayer>().Last(p => p.gameObject.activeSelf && p.GetComponent<Collider2D>().enabled);
                var obstacle = SpawnObstacle();
                StandIn.Send(obstacle, "OnCollisionEnter2D", new Collision2D(bird.GetComponent<Collider2D>()));
                Assert.Equal(lives + " ", f.Lives.text);
                Assert.Equal(lives, f.Hearts.GetComponentsInChildren<Image>().Length);
                if (lives > 0)
                {
                    Assert.False(obstacle.activeSelf);
                    Assert.True(Until(() => !PauseGameManager.Instance.paused && UnityEngine.Object.FindObjectsOfType<FBPlayer>().Any(p => p != bird && p.GetComponent<Collider2D>().enabled), 8f));
                }
            }

            // With no lives left the end panel shows. The best run records the two walls passed,
            // and that score of 2 is stored on the account.
            Assert.True(f.End.gameObject.activeSelf);
            Assert.Equal(2, GameData.Current._MaxBoxesPassed);
            Assert.True(Until(() => Server.FindAccount("player@example.com").Scores.GetValueOrDefault("FlappyBird") == 2));
            // Opening the world tab fills its slots asynchronously, so the check waits for a row
            // showing the player's nickname with the score 2.
            f.WorldTab.StandInClick();
            var slots = f.World.GetComponentsInChildren<RankingSlot>(true);
            Assert.True(Until(() => slots.Any(slot => Field<TextMeshProUGUI>(slot, "nicknameTxt").text == "Player" && Field<TextMeshProUGUI>(slot, "scoreTxt").text == "2")));
        }

        [Fact]
        public void AProgressionStepScrollsFloorAndCeilingByTheirWidthsAndAResumeRestoresThatSpeed()
        {
            SignIn();
            // With a progression timer of 1, a step happens within the test's wait.
            var (f, ui, manager, player) = BuildFlappy(1f);
            var floor = Field<Material>(manager, "floorMaterial");
            var ceiling = Field<Material>(manager, "ceilingMaterial");
            Tap();
            Assert.True(Until(() => manager._ProgressionValue > 0f, 5f));
            // Each material's _VelX is the progression value divided by its width. For example, a
            // progression of 2 gives 0.5 on the 4-wide floor and 0.25 on the 8-wide ceiling.
            Assert.Equal(manager._ProgressionValue / 4f, floor.GetFloat("_VelX"));
            Assert.Equal(manager._ProgressionValue / 8f, ceiling.GetFloat("_VelX"));

            f.PauseBtn.StandInClick();
            // Pausing sets the floor speed to 0. Once the countdown ends after Resume, both speeds
            // match the current progression again.
            Assert.Equal(0f, floor.GetFloat("_VelX"));
            f.ResumeBtn.StandInClick();
            Assert.True(Until(() => !PauseGameManager.Instance.paused, 5f));
            Assert.Equal(manager._ProgressionValue / 4f, floor.GetFloat("_VelX"));
            Assert.Equal(manager._ProgressionValue / 8f, ceiling.GetFloat("_VelX"));
        }

        static GameObject Block(string name)
        {
            // Each block is tagged "Block" and created inactive with BlockFall, so the caller
            // decides when it wakes; the spawner prefab built here stays inactive.
            var block = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(DistanceJoint2D)) { tag = "Block" };
            block.SetActive(false);
            block.AddComponent<TowerBlox.BlockFall>();
            return block;
        }

        /// <summary>The TowerBlox scene after log-in: the active frame and an inactive game manager on its UI.</summary>
        (Frame, TowerBlox.TBGameManager) BuildTowerBlox()
        {
            // Signs in with game data, then builds the frame with TowerBlox's money and boxes
            // counters. The game manager is returned inactive so callers can set its tuning fields
            // first.
            SignInWithGameData();
            var (f, ui) = BuildFrame<TowerBlox.TowerBloxUIManager>(MiniGameType.TowerBlox);
            LoginScene.Set(ui, "money", Counter("money", f.Money));
            LoginScene.Set(ui, "boxes", Counter("boxes", f.Tally));
            f.Root.SetActive(true);
            var game = new GameObject("TB Game Manager");
            game.SetActive(false);
            var manager = game.AddComponent<TowerBlox.TBGameManager>();
            LoginScene.Set(manager, "genericUI", f.Portrait);
            return (f, manager);
        }

        [Fact]
        public void TowerBloxDropsStackPerfectsBuildCombosAndABlockPastTheBarrierEndsTheGame()
        {
            var (f, manager) = BuildTowerBlox();
            var game = manager.gameObject;
            // These tuning values set the coin and combo numbers the drop table below expects.
            LoginScene.Set(manager, "baseGain", 10);
            LoginScene.Set(manager, "comboResetRate", 3);
            LoginScene.Set(manager, "perfectThreshold", 10f);
            LoginScene.Set(manager, "minClawSpeed", 1f);
            LoginScene.Set(manager, "maxClawSpeed", 3f);
            game.SetActive(true);

            var platform = new GameObject("Platform", typeof(BoxCollider2D)) { tag = "Base" };
            var claw = new GameObject("Claw", typeof(Rigidbody2D));
            claw.transform.position = new Vector3(0, 5, 0);
            var barrier = new GameObject("Barrier", typeof(BoxCollider2D), typeof(TowerBlox.Barrier));
            // The barrier starts inactive, and the test expects it to be active after three blocks
            // have landed.
            barrier.SetActive(false);
            var identifier = new GameObject("Identifier", typeof(BoxCollider2D), typeof(IdentifierBlock)).GetComponent<IdentifierBlock>();
            var tower = new GameObject("Tower", typeof(TowerBlox.BlocksManager));
            var first = Block("First Block");
            first.SetActive(true);
            // The identifier starts pointing at the first block; each later block is handed to it
            // by a trigger inside the loop.
            identifier.CurrentBlock = first;
            var playerObject = new GameObject("Player", typeof(Spawner));
            playerObject.SetActive(false);
            playerObject.GetComponent<Spawner>().prefabs = new List<SpawnerAssetInfo> { new SpawnerAssetInfo("block", Block("Block Prefab"), 0) };
            var player = playerObject.AddComponent<TowerBlox.PlayerController>();
            LoginScene.Set(player, "claw", claw);
            LoginScene.Set(player, "identifierBlock", identifier);
            LoginScene.Set(player, "barrierToLose", barrier);
            LoginScene.Set(player, "parentBlocks", tower.transform);
            playerObject.SetActive(true);
            StandIn.Frame();
            Assert.True(f.Instructions.gameObject.activeSelf);

            // The first DownArrow only dismisses the instructions. The next presses drop blocks.
            Press(KeyCode.DownArrow);
            Assert.False(f.Instructions.gameObject.activeSelf);
            StandIn.Run(0.6f);

            // Two drops straight above what is below (perfects), then one far to the side.
            var below = platform.transform;
            var block = first;
            // Each entry gives the x offset, the running coin total and the combo. The two perfect
            // drops raise the total by 40 and then 60, and the side drop resets the combo to 0 and
            // adds 10, the baseGain.
            foreach (var (x, coins, combo) in new[] { (0f, 40, 1), (0f, 100, 2), (3f, 110, 0) })
            {
                Press(KeyCode.DownArrow);
                Assert.True(block.GetComponent<TowerBlox.BlockFall>().IsPosibleFall);
                // The dropped block is placed one unit above the block below it, shifted sideways
                // by x, before the landing trigger is sent.
                block.transform.position = below.position + new Vector3(x, 1, 0);
                StandIn.Send(block, "OnTriggerEnter2D", below.GetComponent<Collider2D>());
                StandIn.Run(0.3f);
                Assert.Equal(combo, manager.Combo);
                Assert.Equal(coins + " ", f.Money.text);
                Assert.Equal(coins, Money.Pinstance.Pmoney);
                below = block.transform;
                // The next block is the last BlockFall under the tower, and it must differ from
                // the one that just landed.
                block = tower.GetComponentsInChildren<TowerBlox.BlockFall>().Last().gameObject;
                Assert.NotSame(below.gameObject, block);
                StandIn.Send(identifier.gameObject, "OnTriggerEnter2D", block.GetComponent<Collider2D>());
            }
            // Three landed blocks give a score of 3 and raise the barrier.
            Assert.Equal(3, manager.Score);
            Assert.Equal("3 ", f.Tally.text);
            Assert.True(barrier.activeSelf);

            Press(KeyCode.DownArrow);
            // A block entering the barrier ends the game. The three stacked boxes become the saved
            // best and the account score.
            StandIn.Send(barrier, "OnTriggerEnter2D", block.GetComponent<Collider2D>());
            Assert.True(manager.isGameOver);
            Assert.True(f.End.gameObject.activeSelf);
            Assert.Equal(3, GameData.Current._MaxBoxesStacked);
            Assert.True(Until(() => Server.FindAccount("player@example.com").Scores.GetValueOrDefault("TowerBlox") == 3));
        }

        [Fact]
        public void EndScreenSavesTheScoreAndFillsFriendsAndWorldRankingsWithThePlayerMarked()
        {
            var (f, manager) = BuildTowerBlox();
            manager.gameObject.SetActive(true);
            StandIn.Frame();

            // Scores 700 directly and ends the game, with no drops played.
            manager.ScorePoints(700);
            manager.LoseGame();
            Assert.True(f.End.gameObject.activeSelf);
            Assert.True(Until(() => Server.FindAccount("player@example.com").Scores.GetValueOrDefault("TowerBlox") == 700));

            // Each row pairs a tab with its panel and the other known nicknames expected there:
            // none among friends and one in the world ranking.
            foreach (var (tab, panel, others) in new[] { (f.FriendsTab, f.Friends, new string[0]), (f.WorldTab, f.World, new[] { "Rival" }) })
            {
                tab.StandInClick();
                Assert.True(panel.gameObject.activeSelf);
                var slots = panel.GetComponentsInChildren<RankingSlot>(true);
                // Reads a slot's private text field by reflection and returns its text.
                string Text(RankingSlot slot, string field) => ((TextMeshProUGUI)typeof(RankingSlot).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(slot)).text;
                // Rankings load asynchronously, so the check waits until the first slot shows the
                // top entry before reading the rest.
                Assert.True(Until(() => Text(slots[0], "nicknameTxt") == "alpha"));
                // Exactly one slot has a white background, and it must show the player's nickname
                // with the score 700.
                var mine = slots.Single(slot => Field<Image>(slot, "backgroundImage").color == Color.white);
                Assert.Equal(("Player", "700"), (Text(mine, "nicknameTxt"), Text(mine, "scoreTxt")));
                // The other known nicknames must appear in the panel exactly as listed for that
                // tab.
                Assert.Equal(others, slots.Select(slot => Text(slot, "nicknameTxt")).Where(n => n == "Rival" || n == "Friend").ToArray());
            }
        }
    }
}
