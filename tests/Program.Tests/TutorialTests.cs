/*
 * Builds tutorial-scene objects by hand and drives them through simulated frames to check player
 * movement, the camera, coins, the trip to the city and the guided steps. Player and
 * TutorialCanvas assemble the shared pieces and leave activation to the right moment, and
 * TutorialCanvas must run after the player exists. Child adds named UI children to a parent. Each
 * scene test signs in and loads game data through the GameTest base before loading the Tutorial
 * scene, then advances time with StandIn and polls with Until. State is shared through the server
 * account and singletons such as Money.Pinstance, PauseGameManager.Instance and Loading.isPlaying,
 * so the first test restores the pause and loading flags it sets.
 */
using Cinemachine;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    /// <summary>
    /// Jobs E1–E3: player movement and camera, the tutorial scene's coins and trip, the guided steps.
    /// </summary>
    public class TutorialTests : GameTest
    {
        /// <summary>
        /// The player as the scene holds it: tagged "Player", a Character with the three models (each with an
        /// Animator) and the given components, left inactive for the caller to set fields and activate.
        /// </summary>
        static Character Player(params System.Type[] components)
        {
            var player = new GameObject("Player");
            // The object stays inactive so that Unity runs no Awake on Character or the added
            // components until the caller has set their fields and activates it.
            player.SetActive(false);
            player.tag = "Player";
            var character = player.AddComponent<Character>();
            // Each model name is also the Character field that LoginScene.Set fills with that
            // child; the movement test later reads Pboy.
            foreach (var model in new[] { "boy", "girl", "robot" })
            {
                var child = new GameObject(model, typeof(Animator));
                child.transform.SetParent(player.transform);
                LoginScene.Set(character, model, child);
            }

            LoginScene.Set(character, "loadOnAwake", false);
            LoginScene.Set(character, "materialsConfigurations", new Utilities.MaterialsConfigurations());
            // Extra component types are added while the object is still inactive, so their Awake
            // also waits for the caller's activation.
            foreach (var component in components)
            {
                player.AddComponent(component);
            }

            return character;
        }

        /// <summary>
        /// The tutorial scene's "Canvas City": UIManagerTutorial beside City.UIManager (its modules off, as the
        /// inspector copies), FocusObjectUI and the claim button, and the cinematic panel for the intro video.
        /// Needs the Player in the scene first.
        /// </summary>
        static Tutorial.UIManagerTutorial TutorialCanvas(System.Action<GameObject> extra = null)
        {
            // The cinematic panel starts inactive so that ManagerCinematics wakes only after its
            // image, canvas group and VideoPlayer are wired; it is activated before the canvas
            // that references it.
            var cinematics = new GameObject("Cinematics", typeof(RectTransform), typeof(CanvasGroup), typeof(UnityEngine.Video.VideoPlayer));
            cinematics.SetActive(false);
            var image = new GameObject("Cinematic Image", typeof(RectTransform));
            image.transform.SetParent(cinematics.transform);
            // Cinematic Image is the panel's first child; the intro test waits for it to go
            // inactive as the sign that the intro video has ended.
            new GameObject("Video", typeof(RectTransform), typeof(UnityEngine.UI.RawImage)).transform.SetParent(image.transform);
            var manager = cinematics.AddComponent<ManagerCinematics>();
            LoginScene.Set(manager, "cinematicImage", image.transform);
            LoginScene.Set(manager, "canvasGroupCinematics", cinematics.GetComponent<CanvasGroup>());
            LoginScene.Set(manager, "VideoPlayer", cinematics.GetComponent<UnityEngine.Video.VideoPlayer>());
            cinematics.SetActive(true);

            var canvas = new GameObject("Canvas City", typeof(RectTransform), typeof(Canvas));
            // The canvas stays inactive until UIManagerTutorial has its managerCinematics
            // reference, so every component on it wakes together at the final SetActive.
            canvas.SetActive(false);
            canvas.tag = "Canvas City";
            // BtnClaimMoney sits directly under the canvas; the coin test finds it by name and
            // expects it to stop being interactable after a claim.
            new GameObject("BtnClaimMoney", typeof(RectTransform), typeof(UnityEngine.UI.Button)).transform.SetParent(canvas.transform);
            var focusPanel = new GameObject("Focus Panel", typeof(RectTransform), typeof(UnityEngine.UI.Image));
            focusPanel.transform.SetParent(canvas.transform);
            LoginScene.Set(canvas.AddComponent<City.FocusObjectUI>(), "focusPanel", focusPanel.GetComponent<UnityEngine.UI.Image>());
            var ui = canvas.AddComponent<City.UIManager>();
            // Every non-public instance field of City.UIManager whose type name ends in UIModule
            // gets an object made by GetUninitializedObject, which runs no constructor and leaves
            // all of its fields at their defaults.
            foreach (var field in typeof(City.UIManager).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (field.FieldType.Name.EndsWith("UIModule"))
                {
                    field.SetValue(ui, System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(field.FieldType));
                }
            }

            // The callback runs before UIManagerTutorial is added and before activation, so
            // components it adds, such as PopUpUI in the guided-steps test, are in place when the
            // canvas wakes.
            extra?.Invoke(canvas);
            var tutorial = canvas.AddComponent<Tutorial.UIManagerTutorial>();
            LoginScene.Set(tutorial, "managerCinematics", manager);
            canvas.SetActive(true);
            return tutorial;
        }

        [Fact]
        public void KeysMovePlayerRelativeToCameraUnlessBlockedAndCameraFollows()
        {
            var camera = new GameObject("Camera", typeof(Camera));
            // A yaw of 90 degrees points the camera's flattened forward along +x and its right
            // along -z, so a Vertical input of 1 moves the player along +x.
            camera.transform.eulerAngles = new Vector3(30f, 90f, 0f);
            camera.transform.position = new Vector3(0f, 5f, -4f);
            var joystick = new GameObject("Fixed Joystick", typeof(RectTransform)).AddComponent<FixedJoystick>();
            var character = Player(typeof(CharacterMovement), typeof(CameraFollowLumus));
            var movement = character.GetComponent<CharacterMovement>();
            movement.Pspeed = 6f;
            movement.ProtationSpeed = 360f;
            movement.PPlayerCamera = camera.GetComponent<Camera>();
            // The follower is the camera and the followed object is the player, so the asserts
            // below expect the camera's x to track the player's move while its height stays at 5.
            LoginScene.Set(character.GetComponent<CameraFollowLumus>(), "follower", camera.transform);
            LoginScene.Set(character.GetComponent<CameraFollowLumus>(), "following", character.transform);
            var vcam = new GameObject("VCam");
            // The virtual camera object is kept inactive until CameraTarget knows the character
            // and camera; the test then expects Follow to be the boy model's transform.
            vcam.SetActive(false);
            var target = vcam.AddComponent<CameraTarget>();
            LoginScene.Set(target, "character", character);
            LoginScene.Set(target, "virtualCamera", vcam.AddComponent<CinemachineVirtualCamera>());
            vcam.SetActive(true);
            character.gameObject.SetActive(true);

            StandIn.SetAxis("Vertical", 1f);
            // At Pspeed 6 for one second the player should travel about 6 units: x lands between
            // 5.8 and 6.2 and z stays near 0.
            StandIn.Run(1f);
            Assert.InRange(character.transform.position.x, 5.8f, 6.2f);
            Assert.InRange(character.transform.position.z, -0.01f, 0.01f);
            Assert.InRange(Quaternion.Angle(character.Pboy.transform.rotation, Quaternion.LookRotation(Vector3.right)), 0f, 0.5f);
            Assert.InRange(camera.transform.position.x, 5.8f, 6.2f);
            Assert.Equal(5f, camera.transform.position.y, 3);
            Assert.Same(character.Pboy.transform, vcam.GetComponent<CinemachineVirtualCamera>().Follow);

            // Three blockers are tried in turn, each for half a second: a user pause,
            // Loading.isPlaying, and CanMove(true). The position must stay exactly the same
            // through all three.
            var blocked = character.transform.position;
            PauseGameManager.Instance.Pause(PauseReason.PausedByUser);
            StandIn.Run(0.5f);
            PauseGameManager.Instance.Resume(PauseReason.PausedByUser);
            Loading.isPlaying = true;
            StandIn.Run(0.5f);
            Loading.isPlaying = false;
            movement.CanMove(true);
            StandIn.Run(0.5f);
            Assert.Equal(blocked, character.transform.position);

            // Passing false to CanMove lets the player move again; half a second at speed 6 gives
            // about 3 units, more than the 2 that the assert requires.
            movement.CanMove(false);
            StandIn.Run(0.5f);
            Assert.True(character.transform.position.x > blocked.x + 2f);
            // On the default platform the joystick is hidden, and GetDirection returns the
            // keyboard Vertical axis as (0, 1).
            Assert.False(joystick.gameObject.activeSelf);
            Assert.Equal(new Vector2(0f, 1f), InputUtils.GetDirection());

            // On Android, with the keyboard axis zeroed, joystick input (-1, 0) is read through
            // the Mobile override. Against the camera's right (-z) this becomes +z, and half a
            // second at speed 6 moves the player about 3 units in z.
            Application.platform = RuntimePlatform.Android;
            joystick.gameObject.SetActive(true);
            StandIn.SetAxis("Vertical", 0f);
            joystick.StandInSetInput(new Vector2(-1f, 0f));
            Assert.Equal(new Vector2(-1f, 0f), InputUtils.GetDirection(InputUtils.PlatformOverride.Mobile));
            var before = character.transform.position;
            StandIn.Run(0.5f);
            Assert.InRange(character.transform.position.z - before.z, 2.9f, 3.1f);
        }
            [Fact]
        public void TutorialSceneIntroCoinsSpendingAndTripToCity()
        {
            // The account's coins are zeroed before sign-in so that the loaded money starts at 0
            // and the later totals can be checked exactly.
            Server.FindAccount("player@example.com").Coins = 0;
            SignIn();
            LoadGameData();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Tutorial");
            // One frame lets the scene load finish before objects are built into it.
            StandIn.Frame();
            Player().gameObject.SetActive(true);
            var tutorial = TutorialCanvas();
            var video = Object.FindObjectOfType<UnityEngine.Video.VideoPlayer>();
            Assert.Equal("1-IntroBoy", video.clip.name);
            Assert.True(video.isPlaying);
            Assert.True(Until(() => !video.transform.GetChild(0).gameObject.activeSelf, 5f));

            // The handler is given to the tutorial so that PlusCoins can mark PfirstClaim on it.
            var handler = new GameObject("Popup Zone").AddComponent<TutorialPopUpHandler>();
            tutorial.PmyTutorialPopUpHandler = handler.gameObject;
            var claim = tutorial.transform.Q<UnityEngine.UI.Button>("BtnClaimMoney");
            // Claiming takes money from 0 to 20 and disables the claim button; spending then
            // leaves 15, which must also reach the server account.
            tutorial.PlusCoins();
            Assert.True(Until(() => !claim.interactable));
            Assert.Equal(20, Money.Pinstance.Pmoney);
            Assert.True(handler.PfirstClaim);
            tutorial.SpendMoney();
            Assert.Equal(15, Money.Pinstance.Pmoney);
            Assert.True(Until(() => Server.FindAccount("player@example.com").Coins == 15));

            // With 15 coins the trip is refused with the Not Enough Money banner and the balance
            // is unchanged.
            tutorial.TransportToCity();
            Assert.True(Until(() => BannerText() == Message("Not Enough Money")));
            Assert.Equal(15, Money.Pinstance.Pmoney);

            // TrySave(85) brings the balance to 100. The trip then costs 80, leaving 20, and
            // switches scenes; the server ends with 20 coins and a game record marked tutorial
            // true.
            Money.Pinstance.TrySave(85);
            Assert.True(Until(() => Money.Pinstance.Pmoney == 100));
            tutorial.TransportToCity();
            Assert.Equal(20, Money.Pinstance.Pmoney);
            Assert.True(Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ulumina 1" && !Loading.isPlaying, 15f));
            Assert.Equal(20, Server.FindAccount("player@example.com").Coins);
            Assert.Contains("\"tutorial\":true", Server.FindAccount("player@example.com").Game);
        }
            /// <summary>
            /// For RectTransform, T is already present from the constructor and is reused; any
            /// other T is added to the new child.
            /// </summary>
            static T Child<T>(string name, Transform parent) where T : Component
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent);
            return child.GetComponent<T>() ?? child.AddComponent<T>();
        }

        [Fact]
        public void GuidedStepsRestoreStepFillPopUpsWalkGuideAndShowInstructions()
        {
            SignIn();
            LoadGameData();
            // Step index 1 and a position are saved and unloaded, then loaded again, so the
            // restore below reads them from the saved data rather than from memory.
            GameData.Current._TutorialIndex = 1;
            GameData.Current._TutorialPosition = new Vector3(4f, 0f, 2f);
            bool saved = false;
            GameData.Save(() => saved = true);
            Assert.True(Until(() => saved));
            GameData.Unload();
            LoadGameData();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Tutorial");
            StandIn.Frame();

            // The BoxCollider is the collider passed to every simulated OnTriggerEnter below.
            var player = Player(typeof(BoxCollider));
            player.gameObject.SetActive(true);
            UnityEngine.UI.Button action = null;
            RectTransform boundary = null;
            // The callback wires PopUpUI with its container, action button, indicators and ease
            // curves. It also captures the action button and the boundary pop-up for later
            // asserts.
            var tutorial = TutorialCanvas(canvas =>
            {
                var popUps = canvas.AddComponent<City.PopUpUI>();
                LoginScene.Set(popUps, "popUpContainer", Child<RectTransform>("PopUp Container", canvas.transform));
                action = Child<UnityEngine.UI.Button>("Action Button", canvas.transform);
                LoginScene.Set(popUps, "actionBtn", action);
                LoginScene.Set(popUps, "indicatorGray", Child<RectTransform>("Gray", canvas.transform).transform);
                LoginScene.Set(popUps, "indicatorYellow", Child<RectTransform>("Yellow", canvas.transform).transform);
                LoginScene.Set(popUps, "popUpEase", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
                LoginScene.Set(popUps, "indicatorCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
                boundary = Child<RectTransform>("InstructionPopUpOutOfBoundary", canvas.transform);
                // The boundary pop-up starts at scale zero, so the final assert can show that the
                // boundary trigger opened it.
                boundary.localScale = Vector3.zero;
                Child<RectTransform>("Window", boundary);
            });

            var prefab = new GameObject("InstructionPopUpTutorial", typeof(RectTransform));
            Child<TMPro.TextMeshProUGUI>("txtTitle", prefab.transform);
            Child<TMPro.TextMeshProUGUI>("Text Instructions", prefab.transform);
            Child<UnityEngine.UI.Image>("Image Minigame", prefab.transform);
            var buttons = Child<RectTransform>("Buttons", prefab.transform);
            Child<UnityEngine.UI.Button>("BtnClaimMoney", buttons);
            // BtnOk is built with a Text child and left inactive; shown copies of the prefab are
            // searched by these child names.
            Child<TMPro.TextMeshProUGUI>("Text", Child<UnityEngine.UI.Button>("BtnOk", buttons).transform).transform.parent.gameObject.SetActive(false);
            Child<UnityEngine.UI.Button>("CloseBtn", buttons);

            var guide = new GameObject("Lumus", typeof(UnityEngine.AI.NavMeshAgent));
            new GameObject("Model", typeof(Animator)).transform.SetParent(guide.transform);
            var ia = new GameObject("IA Tutorial");
            // The controller object stays inactive until goals, barriers, pop-ups, agent and
            // threshold are all set.
            ia.SetActive(false);
            var goals = new Transform[3];
            var barriers = new GameObject[3];
            var popups = new TutorialPopUpHandler[3];
            var kinds = new[] { TypeTutorial.Mision, TypeTutorial.Translates, TypeTutorial.Minigames };
            // Zone i has goal i at x = 10·(i+1), so the goals sit at 10, 20 and 30. Each zone also
            // gets barrier i and the kind at index i: Mision, Translates, then Minigames.
            for (int i = 0; i < 3; i++)
            {
                goals[i] = new GameObject("Goal " + i).transform;
                goals[i].position = new Vector3(10f * (i + 1), 0f, 0f);
                barriers[i] = new GameObject("Barrier " + i, typeof(BoxCollider));
                var zone = new GameObject("Zone " + i);
                zone.SetActive(false);
                popups[i] = zone.AddComponent<TutorialPopUpHandler>();
                LoginScene.Set(popups[i], "typetutorial", kinds[i]);
                LoginScene.Set(popups[i], "tutorialIndex", i);
                LoginScene.Set(popups[i], "popupPrefab", prefab);
                zone.SetActive(true);
            }

            var iaTutorial = ia.AddComponent<IATutorial>();
            LoginScene.Set(iaTutorial, "goals", goals);
            LoginScene.Set(iaTutorial, "Barrers", barriers);
            LoginScene.Set(iaTutorial, "popups", popups);
            LoginScene.Set(iaTutorial, "lumusAgent", guide.GetComponent<UnityEngine.AI.NavMeshAgent>());
            LoginScene.Set(iaTutorial, "destinationReachTreshold", 0.5f);
            ia.SetActive(true);
            // After one frame the saved step 1 is restored: the player is at (4, 0, 2), the guide
            // is at goal 1, zone 0 is claimed and zone 1 is not, barriers 0 and 1 are off and
            // barrier 2 is still on.
            new GameObject("Tutorial Initializer", typeof(TutorialInitializer));
            StandIn.Frame();
            Assert.Equal(new Vector3(4f, 0f, 2f), player.transform.position);
            Assert.Equal(goals[1].position, guide.transform.position);
            Assert.True(popups[0].PfirstClaim && !popups[1].PfirstClaim);
            Assert.False(barriers[0].GetComponent<Collider>().enabled || barriers[1].GetComponent<Collider>().enabled);
            Assert.True(barriers[2].GetComponent<Collider>().enabled);

            // Entering zone 2 makes the action button interactable, and clicking it adds a pop-up
            // as the container's last child.
            StandIn.Send(popups[2].gameObject, "OnTriggerEnter", player.GetComponent<Collider>());
            Assert.True(action.interactable);
            action.onClick.Invoke();
            var container = tutorial.transform.Q<RectTransform>("PopUp Container");
            var shown = container.GetChild(container.childCount - 1);
            Assert.Equal("Minijuegos", shown.Q<TMPro.TextMeshProUGUI>("txtTitle").text);
            Assert.Equal("taxi_mini-tutos", shown.Q<UnityEngine.UI.Image>("Image Minigame").sprite.name);
            var claim = shown.Q<UnityEngine.UI.Button>("BtnClaimMoney");
            Assert.True(claim.interactable && claim.gameObject.activeSelf);
            // Claiming the Minigames pop-up sends the guide on to goal 2 within 15 seconds, lowers
            // barrier 2 and saves tutorial_index 2 to the server.
            claim.onClick.Invoke();
            Assert.True(Until(() => guide.transform.position == goals[2].position, 15f));
            Assert.False(barriers[2].GetComponent<Collider>().enabled);
            Assert.Contains("\"tutorial_index\":2", Server.FindAccount("player@example.com").Game);

            // Reopening zone 0, which is already claimed, shows a close-button label and hides the
            // claim button at scale zero. Zone 1's pop-up shows its claim button but not
            // interactable.
            popups[0].ShowPopUp();
            shown = container.GetChild(container.childCount - 1);
            Assert.Equal("Preguntas", shown.Q<TMPro.TextMeshProUGUI>("txtTitle").text);
            Assert.Equal("Cerrar", shown.Q<RectTransform>("BtnOk").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            Assert.Equal(Vector3.zero, shown.Q<RectTransform>("BtnClaimMoney").localScale);
            popups[1].ShowPopUp();
            shown = container.GetChild(container.childCount - 1);
            Assert.Equal("Paraderos", shown.Q<TMPro.TextMeshProUGUI>("txtTitle").text);
            Assert.False(shown.Q<UnityEngine.UI.Button>("BtnClaimMoney").interactable);

            // The first instruction shows its banner and then destroys itself, which the Unity
            // null comparison in the next assert detects.
            var first = new GameObject("First Instruction", typeof(Tutorial.FirstInstruction));
            StandIn.Send(first, "OnTriggerEnter", player.GetComponent<Collider>());
            Assert.True(Until(() => BannerText() != null && BannerText().StartsWith("¿Ves ese objeto amarillo")));
            Assert.True(first == null);
            Banner._Instance.CloseBanner(true);
            StandIn.Run(1f);

            var cinematics = Object.FindObjectOfType<ManagerCinematics>();
            // A cinematic is started before the action instruction is triggered; the banner still
            // has to appear within 5 seconds.
            cinematics.SetVideoAndPlay(Resources.Load<UnityEngine.Video.VideoClip>("Videos/1-IntroBoy"), null, false, false, false, false, 1f, "event:/MUSICAS/MusicaCinematicaInicio");
            var schedule = new GameObject("Action Instruction", typeof(Tutorial.InstructionSchedueleAction));
            StandIn.Send(schedule, "OnTriggerEnter", player.GetComponent<Collider>());
            Assert.True(Until(() => BannerText() != null && BannerText().StartsWith("Si quieres interactuar"), 5f));

            // Entering the boundary trigger scales the boundary pop-up from zero to one.
            var edge = new GameObject("Boundary", typeof(InstructionBoundaryPopUp));
            StandIn.Send(edge, "OnTriggerEnter", player.GetComponent<Collider>());
            Assert.Equal(Vector3.one, boundary.localScale);
        }

        [Fact]
        public void ActionInstructionShowsAtOnceWhenNoCinematicPlays()
        {
            SignIn();
            LoadGameData();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Tutorial");
            StandIn.Frame();
            var player = Player(typeof(BoxCollider));
            player.gameObject.SetActive(true);
            TutorialCanvas();
            // The intro cinematic is allowed to finish first, so the action instruction is
            // triggered while no cinematic plays.
            Assert.True(Until(() => !Object.FindObjectOfType<ManagerCinematics>().IsPlaying, 5f));

            var schedule = new GameObject("Action Instruction", typeof(Tutorial.InstructionSchedueleAction));
            StandIn.Send(schedule, "OnTriggerEnter", player.GetComponent<Collider>());
            Assert.True(Until(() => BannerText() != null && BannerText().StartsWith("Si quieres interactuar"), 5f));
        }
    }
}
