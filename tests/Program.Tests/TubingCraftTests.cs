/*
 * Covers the tubing mini game and the crafting screen by building each scene in code: BuildTubing
 * and BuildCraft create the objects, set private fields with LoginScene.Set and activate the root
 * last. Tubing facts move pieces with Swap and Place, start play with Tap, and then watch the
 * transition, the server scores and the timer. Crafting facts drag options onto the two spaces
 * with Drop and call Combine. The tubing layout rests on Random.InitState(7) and the 3×3 Map
 * texture, so the pieces the facts move are in the same places from run to run.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs K1–K2: tubing and crafting.
    /// </summary>
    public class TubingCraftTests : GameTest
    {
        /// <summary>The crafting screen's objects (CraftSceneManager, CraftUIManager, option slots and the two spaces).</summary>
        private class CraftScene
        {
            public Craft.CraftUIManager UI;
            public RectTransform Options, Left, Right;
            public Button Combine;
        }

        /// <summary>
        /// Makes a RectTransform child under parent and adds each listed component; with none it is
        /// a bare layout node.
        /// </summary>
        private static RectTransform Ui(string name, Transform parent, params System.Type[] components)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent);
            foreach (var component in components)
            {
                rect.gameObject.AddComponent(component);
            }
            return rect;
        }

        /// <summary>Signs in, loads the game data and the player's clothing, and builds the crafting screen.</summary>
        private CraftScene BuildCraft()
        {
            SignIn();
            LoadGameData();
            // Personalization and the flat inventory must exist before the screen opens, because
            // combining marks hats in FlatInventory as obtained.
            LogConfiguration.instance.Ppersonalization = new Personalization.Personalization { sex = 0 };
            Personalization.Inventory.GetInventory(false, false).CreateFlatInventory();

            var s = new CraftScene();
            var canvas = new GameObject("Canvas City", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
            canvas.tag = "Canvas City";
            Ui("PopupContainer", canvas.transform);
            var root = Ui("Craft", canvas.transform);
            // The root stays inactive until every field is set, so the managers' Awake runs only
            // on a complete screen.
            root.gameObject.SetActive(false);
            var scroll = Ui("Scroll", Ui("Panel", root), typeof(ScrollRect));
            s.Options = Ui("Options", Ui("Viewport", scroll), typeof(GridLayoutGroup));
            // Nine option slots, matching the 9 craft items the facts expect in the inventory.
            for (int i = 0; i < 9; i++)
            {
                Ui("Option", Ui("Slot " + i, s.Options), typeof(Image), typeof(Craft.Option));
            }
            s.Left = Ui("Left Space", root, typeof(Image));
            s.Right = Ui("Right Space", root, typeof(Image));
            // Both spaces are tagged Space and sized 100×100 at y 200, with centres at x 200 and
            // 600. That is far enough apart that a drop point falls in only one of them.
            foreach (var (space, x) in new[] { (s.Left, 200f), (s.Right, 600f) })
            {
                space.gameObject.tag = "Space";
                space.sizeDelta = new Vector2(100f, 100f);
                space.position = new Vector3(x, 200f, 0f);
            }
            s.Combine = Ui("Combine", root, typeof(Image), typeof(Button)).GetComponent<Button>();
            var exit = Ui("Exit", root, typeof(Image), typeof(Button));
            s.UI = root.gameObject.AddComponent<Craft.CraftUIManager>();
            var fields = new (string, object)[]
            {
                ("leftSpace", s.Left), ("rightSpace", s.Right), ("options", s.Options), ("combineBtn", s.Combine),
                ("exitBtn", exit.gameObject), ("arrow", Ui("Arrow", root, typeof(Image)).GetComponent<Image>()),
                ("combineImg", Ui("Result", root, typeof(Image)).GetComponent<Image>()),
                ("rightTxt", Ui("Right Text", root).gameObject), ("leftTxt", Ui("Left Text", root).gameObject),
                ("blockPanel", Ui("Block", root).gameObject), ("portalCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)),
                ("sparksAntr", Ui("Sparks Animator", root, typeof(Animator)).GetComponent<Animator>()),
            };
            foreach (var (field, value) in fields)
            {
                LoginScene.Set(s.UI, field, value);
            }
            // Each particle system's duration is cut to 0.5 seconds to keep the combine effects
            // short.
            foreach (var field in new[] { "portalParticles", "sparksParticles", "smokeParticles", "dragParticles", "dropParticles" })
            {
                var particles = Ui(field, root, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                var main = particles.main;
                main.duration = 0.5f;
                LoginScene.Set(s.UI, field, particles);
            }
            var manager = new GameObject("Craft Scene Manager").AddComponent<Craft.CraftSceneManager>();
            manager.UIManager = s.UI;
            root.gameObject.SetActive(true);
            StandIn.Frame();
            // The root is activated again after the first frame, so the screen is open when the
            // facts begin, whatever the managers did during startup.
            root.gameObject.SetActive(true);
            return s;
        }

        /// <summary>Drags the option in the given slot onto a space, as a finger would.</summary>
        private static void Drop(CraftScene s, int slot, RectTransform space)
        {
            var option = s.Options.GetChild(slot).GetChild(0).GetComponent<Craft.Option>();
            // Pointer down grabs the option, the mouse moves to the space's centre for a frame,
            // and pointer up drops it there. The last frame lets the drop settle before the caller
            // checks.
            var data = new PointerEventData(EventSystem.current);
            option.OnPointerDown(data);
            StandIn.SetMouse(space.position);
            StandIn.Frame();
            option.OnPointerUp(data);
            StandIn.Frame();
        }

        /// <summary>The tubing scene's objects: the frame with TubingUIManager, the game manager, the builder and its grids.</summary>
        private class TubingScene
        {
            public MinigameTests.Frame Frame;
            public Tubing.TubingGameManager Manager;
            public Tubing.TubingUIManager UI;
            public Tubing.SpacesMatrixController Grid, Upper;
            public TimerPanel Timer;
            public Dragger Dragger;
            public GameObject Transition;
        }

        /// <summary>A 3×3 map: start at (1,0), second tube at (1,1), final tube at (1,2); the rest is filler.</summary>
        private static Texture2D Map()
        {
            var map = new Texture2D(3, 3);
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    map.SetPixel(x, y, Color.black);
                }
            }
            // Black pixels are filler. (1, 0.5, 0) has a hue of 30 degrees, green 120 and blue
            // 240, matching startTubeHue, secondTubeHue and finalTubeHue set on the reader.
            map.SetPixel(1, 0, new Color(1f, 0.5f, 0f));
            map.SetPixel(1, 1, Color.green);
            map.SetPixel(1, 2, Color.blue);
            map.Apply();
            return map;
        }

        private static GameObject Prefab(string name, params System.Type[] components)
        {
            var prefab = new GameObject(name);
            // Kept inactive so the template itself never runs in the scene.
            prefab.SetActive(false);
            prefab.AddComponent<BoxCollider>();
            foreach (var component in components)
            {
                if (prefab.AddComponent(component) is SimpleDraggable draggable)
                {
                    // Every SimpleDraggable gets a fresh TransformState for each of its four
                    // states.
                    foreach (var state in new[] { "grabState", "droppedStatePositive", "droppedStateNegative", "dragState" })
                    {
                        LoginScene.Set(draggable, state, new TransformState());
                    }
                }
            }
            return prefab;
        }

        private static T Grid<T>(string name, Transform parent, int width, int height, float y) where T : Component
        {
            var reference = new GameObject(name + " Space", typeof(BoxCollider), typeof(Tubing.MatrixSpace));
            reference.transform.SetParent(parent);
            // The reference space with its collider and MatrixSpace sits at height y. The holder
            // gets the grid component, its width×height and a 0.1 gap between spaces.
            reference.transform.position = new Vector3(0f, y, 0f);
            var holder = new GameObject(name);
            holder.transform.SetParent(parent);
            var grid = holder.AddComponent<T>();
            LoginScene.Set(grid, "matrixSpaceReference", reference);
            LoginScene.Set(grid, "dimentions", new Vector2(width, height));
            LoginScene.Set(grid, "separationDistance", new Vector2(0.1f, 0.1f));
            return grid;
        }

        /// <summary>
        /// Builds the tubing scene; a later game in the same session passes false to skip the log-in. lowerGap, when
        /// given, is the builder's serialized gap column of the lower final row.
        /// </summary>
        private TubingScene BuildTubing(bool signIn = true, int? lowerGap = null)
        {
            // A later game skips sign-in and reuses the personalization from the first one.
            if (signIn)
            {
                SignIn();
                LoadGameData();
                LogConfiguration.instance.Ppersonalization = new Personalization.Personalization { name = "Player#1001" };
            }
            // The fixed seed makes Random repeat the same sequence each run, so the pieces that
            // Place and the swaps look for are where the facts expect.
            UnityEngine.Random.InitState(7);

            var (frame, ui) = MinigameTests.BuildFrame<Tubing.TubingUIManager>(MiniGameType.Tubing);
            var timerPanel = MinigameTests.Ui("Timer Panel", frame.Canvas.transform, typeof(TimerPanel)).GetComponent<TimerPanel>();
            MinigameTests.Ui<TMPro.TextMeshProUGUI>("Count", timerPanel.transform);
            LoginScene.Set(ui, "money", MinigameTests.Counter("money", frame.Money));
            LoginScene.Set(ui, "level", MinigameTests.Counter("level", frame.Lives));
            // The timer counts 4 ticks a second apart with an empty unit; the pause fact expects
            // its label to go from 4 down to 1.
            LoginScene.Set(ui, "timer", MinigameTests.Module<TimerModule>("timer", ("panel", timerPanel), ("secondsBetweenTicks", 1f), ("ticksCount", 4), ("unitOfMesurement", "")));
            MinigameTests.Ui("Pressed Indicator", frame.Money.transform.parent, typeof(Image)).tag = "Finish";

            var s = new TubingScene { Frame = frame, UI = ui, Timer = timerPanel };
            var root = new GameObject("Tubing");
            root.transform.SetParent(frame.Root.transform);
            var factory = new GameObject("Factory", typeof(Tubing.TubingElementsFactory)).transform;
            factory.SetParent(root.transform);
            var startPrefab = Prefab("Start", typeof(Tubing.StartTube));
            var valve = new GameObject("Valve", typeof(BoxCollider));
            valve.transform.SetParent(startPrefab.transform);
            startPrefab.AddComponent<ParticleSystem>();
            var tube = Prefab("I", typeof(Tubing.Tube));
            var tubes = factory.gameObject.AddComponent<TubeSpawner>();
            tubes.prefabs = new System.Collections.Generic.List<SpawnerAssetInfo>
            {
                new SpawnerAssetInfo("I", tube, 0), new SpawnerAssetInfo("I", tube, 0), new SpawnerAssetInfo("I", tube, 0), new SpawnerAssetInfo("I", tube, 0),
                new SpawnerAssetInfo("Final", Prefab("Final", typeof(Tubing.Tube)), 0), new SpawnerAssetInfo("F Tile", Prefab("F Tile", typeof(Tubing.Tube)), 0),
                new SpawnerAssetInfo("Start", startPrefab, 0),
            };
            factory.gameObject.AddComponent<Tubing.WaterSpawner>().prefabs = new System.Collections.Generic.List<SpawnerAssetInfo> { new SpawnerAssetInfo("Water", Prefab("Water", typeof(Tubing.Water)), 0) };
            factory.gameObject.AddComponent<Tubing.MatrixObstacleSpawner>().prefabs = new System.Collections.Generic.List<SpawnerAssetInfo> { new SpawnerAssetInfo("Basic", Prefab("Basic", typeof(Tubing.MatrixObstacle)), 0) };

            s.Grid = Grid<Tubing.SpacesMatrixController>("Main Grid", root.transform, 3, 3, 0f);
            // Two one-row final grids sit around the 3×3 main grid at y 0: the upper one at y 4
            // and the lower one at y -2. Upper keeps the first of them.
            var finals = new[] { Grid<Tubing.SpacesMatrixController>("Upper Grid", root.transform, 3, 1, 4f), Grid<Tubing.SpacesMatrixController>("Lower Grid", root.transform, 3, 1, -2f) };
            s.Upper = finals[0];

            var game = new GameObject("Game");
            game.transform.SetParent(root.transform);
            var reader = game.AddComponent<Tubing.MapDataReader>();
            // Both textures are the same map, so whichever one a level uses, its start is at (1,0)
            // and its final tube is in column 1.
            LoginScene.Set(reader, "mapDataTextures", new[] { Map(), Map() });
            LoginScene.Set(reader, "startTubeHue", 30);
            LoginScene.Set(reader, "secondTubeHue", 120);
            LoginScene.Set(reader, "winnerTubePathHue", 60);
            LoginScene.Set(reader, "finalTubeHue", 240);
            LoginScene.Set(reader, "obstacleHue", 300);
            var builder = game.AddComponent<Tubing.TubingGameBuilder>();
            LoginScene.Set(builder, "mainSpacesMatrix", s.Grid);
            LoginScene.Set(builder, "finalTubeSpacesMatrixes", finals);
            LoginScene.Set(builder, "factory", factory.GetComponent<Tubing.TubingElementsFactory>());
            // Set only when given; otherwise the builder keeps the lowerMatrix value it already
            // has.
            if (lowerGap != null)
            {
                LoginScene.Set(builder, "lowerMatrix", lowerGap.Value);
            }
            var vertical = new TubePlacementIntructions();
            var horizontal = new TubePlacementIntructions();
            // I 0 opens up and down and I 1 opens left and right. They are written through the
            // object variables v and h, which the builder's array then reads back by casting.
            object v = vertical, h = horizontal;
            foreach (var (field, value) in new[] { ("name", (object)"I 0"), ("up", true), ("down", true) })
            {
                LoginScene.Set(v, field, value);
            }
            foreach (var (field, value) in new[] { ("name", (object)"I 1"), ("left", true), ("right", true) })
            {
                LoginScene.Set(h, field, value);
            }
            LoginScene.Set(builder, "tubePlacementIntructions", new[] { (TubePlacementIntructions)v, (TubePlacementIntructions)h });

            var dragger = new GameObject("Dragger");
            dragger.transform.SetParent(root.transform);
            s.Dragger = dragger.AddComponent<Dragger>();
            LoginScene.Set(s.Dragger, "touchableArea", frame.Canvas.GetComponent<RectTransform>());
            s.Transition = new GameObject("Transition");
            s.Transition.transform.SetParent(root.transform);
            s.Transition.SetActive(false);
            var water = game.AddComponent<Tubing.WaterManager>();
            LoginScene.Set(water, "factory", factory.GetComponent<Tubing.TubingElementsFactory>());
            s.Manager = game.AddComponent<Tubing.TubingGameManager>();
            LoginScene.Set(s.Manager, "builder", builder);
            LoginScene.Set(s.Manager, "transition", s.Transition);
            LoginScene.Set(s.Manager, "waterWaitTime", 4);
            LoginScene.Set(s.Manager, "dragger", s.Dragger);
            // Activating the frame's root wakes every component at once, after all the fields
            // above are in place.
            frame.Root.SetActive(true);
            StandIn.Frame();
            return s;
        }

        /// <summary>The player's first tap, which closes the instructions and starts the countdown.</summary>
        private static void Tap()
        {
            // Press and release are given separate frames so both changes of the mouse button are
            // seen.
            StandIn.SetMouseButton(0, true);
            StandIn.Frame();
            StandIn.SetMouseButton(0, false);
            StandIn.Frame();
        }

        /// <summary>
        /// _MatrixRows is indexed row first, so (x, y) reads [y][x]. The result is null when that
        /// space holds no tube.
        /// </summary>
        private Tubing.Tube TubeAt(TubingScene s, int x, int y) => s.Grid._MatrixRows[y][x].GetComponentInChildren<Tubing.Tube>();

        /// <summary>Drags a piece onto a space as the Dragger does: grab, drag, check the drop, drop.</summary>
        private void Swap(TubingScene s, Tubing.Tube tube, int x, int y)
        {
            var space = s.Grid._MatrixRows[y][x];
            tube.OnGrab(s.Dragger);
            tube.OnDrag(s.Dragger.transform);
            Dragger.OnCheckDrop(space.transform);
            // After the drop, 0.2 seconds pass before any caller reads the new positions.
            tube.OnDrop(space.transform, space, space.name);
            StandIn.Run(0.2f);
        }

        /// <summary>Puts a piece with the given openings (up, left, right, down) at (x, y) by swapping.</summary>
        private void Place(TubingScene s, bool vertical, int x, int y)
        {
            // _Orifices[0] is the up opening: a vertical piece has it and a horizontal one does
            // not, so a piece that already matches is left in place.
            if (TubeAt(s, x, y)._Orifices[0] == vertical)
            {
                return;
            }
            for (int yy = 0; yy < 3; yy++)
            {
                for (int xx = 0; xx < 3; xx++)
                {
                    var other = TubeAt(s, xx, yy);
                    // Donors are scanned row by row: any non-start tube with the wanted up
                    // opening, other than the target. In column 1 only rows below y (yy < y) are
                    // taken, so placing at (1,1) takes nothing from (1,1) or (1,2).
                    if (other != null && !(other is Tubing.StartTube) && (xx != 1 || yy < y) && other._Orifices[0] == vertical && !(xx == x && yy == y))
                    {
                        Swap(s, other, x, y);
                        return;
                    }
                }
            }
            // Reached only when no tube on the grid can be swapped in.
            Assert.Fail("no piece to place");
        }

        [Fact]
        public void WaterThroughOpenPipesPaysCoinsAndReachingTheExitBuildsTheNextLevel()
        {
            var s = BuildTubing();
            // The start sits at (1,0) with eight movable tubes around it, and swapping (0,0) with
            // (2,2) exchanges exactly those two pieces.
            Assert.NotNull(TubeAt(s, 1, 0) as Tubing.StartTube);
            Assert.Equal(8, Enumerable.Range(0, 9).Count(i => TubeAt(s, i % 3, i / 3) is Tubing.Tube t && !(t is Tubing.StartTube)));
            var moved = TubeAt(s, 0, 0);
            var other = TubeAt(s, 2, 2);
            Swap(s, moved, 2, 2);
            Assert.Same(moved, TubeAt(s, 2, 2));
            Assert.Same(other, TubeAt(s, 0, 0));

            // Two vertical pieces at (1,1) and (1,2) make a straight run from the start up to the
            // final tube's column in the map.
            Place(s, true, 1, 1);
            Place(s, true, 1, 2);
            int money = Money.Pinstance.Pmoney;
            Tap();
            // Water reaching the exit shows the transition within 20 seconds and pays at least 2
            // coins. When the transition hides, the next level has been built with its start again
            // at (1,0).
            Assert.True(Until(() => s.Transition.activeSelf, 20f));
            Assert.True(Money.Pinstance.Pmoney >= money + 2);
            Assert.True(Until(() => !s.Transition.activeSelf, 10f));
            Assert.NotNull(TubeAt(s, 1, 0) as Tubing.StartTube);
        }

        [Fact]
        public void ADeadEndLosesAndKeepsTheLevelReached()
        {
            var s = BuildTubing();
            // A horizontal piece at (1,1) has no down opening to take the water from the start
            // below it, so the water dead-ends.
            Place(s, false, 1, 1);
            Tap();
            Assert.True(Until(() => Tubing.TubingGameManager._GameEnded, 20f));
            var account = Server.FindAccount("player@example.com");
            // The level reached, 1, is saved both as the Tubing score on the server and as
            // _MaxTubingLevelsPassed.
            Assert.True(Until(() => account.Scores.ContainsKey("Tubing"), 10f));
            Assert.Equal(1, account.Scores["Tubing"]);
            Assert.Equal(1, GameData.Current._MaxTubingLevelsPassed);
        }

        [Fact]
        public void ASecondGameInTheSameSessionSwapsItsPiecesAndItsWaterReachesTheExit()
        {
            var s = BuildTubing();
            // One tap starts the first game, and the player leaves to the city before the second
            // build, which skips sign-in.
            Tap();
            MinigameTests.ExitToCity(s.Frame);

            s = BuildTubing(false);
            var moved = TubeAt(s, 0, 0);
            Swap(s, moved, 2, 2);
            Assert.Same(moved, TubeAt(s, 2, 2));
            Place(s, true, 1, 1);
            Place(s, true, 1, 2);
            Tap();
            Assert.True(Until(() => s.Transition.activeSelf, 20f));
        }

        [Fact]
        public void APauseAndResumeBeforeTheFirstTapCountsTheConfiguredTicks()
        {
            var s = BuildTubing();
            // Pause and resume happen before the first tap; the timer panel must still show and
            // count its four ticks, from "4 " down to "1 ".
            s.Frame.PauseBtn.StandInClick();
            s.Frame.ResumeBtn.StandInClick();
            Assert.True(Until(() => !PauseGameManager.Instance.paused, 5f));
            var label = s.Timer.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            Assert.True(s.Timer.gameObject.activeSelf);
            Assert.Equal("4 ", label.text);
            Assert.True(Until(() => label.text == "1 ", 5f));
        }

        [Fact]
        public void TheUpperRowsGapIsAtTheFinalTubesColumnWhenTheSceneLeftTheLowerRowOpen()
        {
            // lowerGap 0 puts the lower row's gap at column 0. The upper row's gap must still
            // follow the final tube in column 1, so F Tiles fill only columns 0 and 2.
            var s = BuildTubing(lowerGap: 0);
            var row = s.Upper._MatrixRows[0];
            // A column counts as tiled when some F Tile copy sits exactly at that space's
            // position.
            bool Tiled(int x) => Object.FindObjectsOfType<Tubing.Tube>().Any(t => t.name.StartsWith("F Tile") && t.transform.position == row[x].transform.position);
            Assert.False(Tiled(1));
            Assert.True(Tiled(0));
            Assert.True(Tiled(2));
        }

        [Fact]
        public void TokenAndToolCombineIntoAnUnownedItemAndBothInventoriesAreSaved()
        {
            var s = BuildCraft();
            // The craft inventory holds 9 items, one per option slot.
            Assert.Equal(9, Craft.Inventory.instance.Count);
            // Slots 0 and 2 do not combine: the button stays disabled and a banner starting with
            // Solo puedes combinar appears. Closing and reopening then readies the screen for the
            // next pair.
            Drop(s, 0, s.Left);
            Drop(s, 2, s.Right);
            Assert.False(s.Combine.interactable);
            Assert.StartsWith("Solo puedes combinar", BannerText());
            s.UI.Close();
            s.UI.gameObject.SetActive(true);

            Drop(s, 0, s.Left);
            // Slots 0 and 6 do combine, into hats[1], which must not be owned beforehand.
            Drop(s, 6, s.Right);
            Assert.True(s.Combine.interactable);
            var cap = Personalization.FlatInventory.instance.hats[1];
            Assert.False(cap.obtained);
            // Combine marks the hat obtained at once and uses up both items (9 to 7). Both
            // inventories then reach the server: the craft one without hatToken or scissors, and
            // the personalization one with Cap set to True.
            s.UI.Combine();
            Assert.True(cap.obtained);
            var account = Server.FindAccount("player@example.com");
            Assert.True(Until(() => account.CraftInventory != null && account.PersonalizationInventory != null, 15f));
            Assert.Equal(7, Craft.Inventory.instance.Count);
            Assert.DoesNotContain("hatToken", account.CraftInventory);
            Assert.DoesNotContain("scissors", account.CraftInventory);
            Assert.Contains("\"Cap\":\"True\"", account.PersonalizationInventory);
        }

        [Fact]
        public void CombiningWhenEveryItemIsOwnedSaysSoAndUsesNothing()
        {
            var s = BuildCraft();
            foreach (var hat in Personalization.FlatInventory.instance.hats)
            {
                hat.obtained = true;
            }
            // With every hat owned, combining slots 0 and 7 only shows the all-hats banner. All 9
            // items remain, and the left space keeps its dropped option.
            Drop(s, 0, s.Left);
            Drop(s, 7, s.Right);
            s.UI.Combine();
            Assert.True(Until(() => BannerText() == "Tal parece que ya tienes todos los sombreros disponibles."));
            Assert.Equal(9, Craft.Inventory.instance.Count);
            Assert.Equal(1, s.Left.childCount);
        }

        [Fact]
        public void CombiningWhenTheToolsOnlyItemIsOwnedSaysSoAndUsesNothing()
        {
            var s = BuildCraft();
            // Only hats[1], the item that slots 0 and 6 produce, is owned. Combining them must
            // refuse the same way, and 3 more seconds show nothing is used up later.
            Personalization.FlatInventory.instance.hats[1].obtained = true;
            Drop(s, 0, s.Left);
            Drop(s, 6, s.Right);
            s.UI.Combine();
            Assert.True(Until(() => BannerText() == "Tal parece que ya tienes todos los sombreros disponibles."));
            StandIn.Run(3f);
            Assert.Equal(9, Craft.Inventory.instance.Count);
            Assert.Equal(1, s.Left.childCount);
        }

        [Fact]
        public void CraftingTutorialRunsItsBannerSequenceOnce()
        {
            SignIn();
            LoadGameData();
            var tutorial = new GameObject("Crafting Tutorial").AddComponent<Craft.CraftingTutorial>();
            // Begin shows the first panel and records _CraftingTutorial in the game data. A second
            // Begin after moving on to panel 1 must not restart it, so panel 1's text is still
            // shown after 2 seconds.
            tutorial.Begin();
            Assert.True(Until(() => BannerText() == Message("Tutorial Crafting")));
            Assert.True(GameData.Current._CraftingTutorial);
            Banners.BannerContainer._Instance.NextBanner("Tutorial Crafting");
            Assert.True(Until(() => BannerText() == Message("Tutorial Crafting", 1)));
            tutorial.Begin();
            StandIn.Run(2f);
            Assert.Equal(Message("Tutorial Crafting", 1), BannerText());
        }
    }
}
