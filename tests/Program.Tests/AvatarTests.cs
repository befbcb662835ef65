using System.IO;
using TMPro;
using UnityEngine.UI;
using Example;
using Personalization;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs C1–C7: the personalization screen, the clothing inventory and the dressed character.
    /// </summary>
    public class AvatarTests : GameTest, System.IDisposable
    {
        // Configuration keeps its asset in a static; forget it so each test reads its own (web or local) asset.
        static void ForgetConfiguration() => typeof(Configuration).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);

        /// <summary>
        /// xUnit makes a new instance for each test, so the cached asset is dropped before every
        /// test as well as in Dispose.
        /// </summary>
        public AvatarTests() => ForgetConfiguration();

        void System.IDisposable.Dispose()
        {
            ForgetConfiguration();
            // The explicit interface method can't be reached by its simple name, so this calls the
            // Dispose inherited from GameTest, after the configuration has been forgotten.
            Dispose();
        }

        static void LocalSave()
        {
            ForgetConfiguration();
            // Forgetting first means the asset loaded here is the one whose save field is switched
            // to local; tests that call this then check files under Application.persistentDataPath
            // instead of a server account.
            LoginScene.Set(Resources.Load<Configuration>("Configuration"), "save", Configuration.Save.local);
        }

        /// <summary>The personalization scene's objects: the three carousel characters, the options grid and the UI.</summary>
        sealed class Screen
        {
            public PersonalizationManager Manager;
            public UIManager UI;
            public Inventory Avatars;
            public GameObject Selector, Personalizing, Blocker;
            public RectTransform Options, Customization;
            public TMP_InputField Name;
            public TextMeshProUGUI Points;
            public Button Send;
            /// <summary>
            /// Indexed by the integer value of Character.Type, so Circles[(int)kind] is that kind's
            /// carousel circle.
            /// </summary>
            public CircleTransform[] Circles = new CircleTransform[3];
            public PersonalizationProving Proving;
            /// <summary>
            /// One entry per question panel; BuildScreen leaves only the first active.
            /// </summary>
            public GameObject[] Questions = new GameObject[5];
        }

        static T Add<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        static Screen BuildScreen()
        {
            var s = new Screen();
            var root = new GameObject("Personalization");
            // The root stays inactive while components are added and wired, so by engine rules
            // their Awake and OnEnable wait until SetActive(true) at the end, when every reference
            // is in place; activating earlier would run them against unset fields.
            root.SetActive(false);
            var t = root.transform;
            s.Avatars = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Personalization Inventory")).GetComponent<Inventory>();
            s.Manager = root.AddComponent<PersonalizationManager>();
            var m = s.Manager;
            var points = Add<Image>("Points Background", Add<RectTransform>("Points", t));
            s.Points = Add<TextMeshProUGUI>("Points Text", points.transform.parent);
            // The points text starts at 10; the questionnaire tests read it back as the points
            // left, for example 6 after one dropdown takes 4.
            s.Points.text = "10";
            LoginScene.Set(m, "pointsBackgorund", points);
            LoginScene.Set(m, "instructions", Add<TextMeshProUGUI>("Instructions", t));
            // Every reference for one kind is handed over under a name built from the kind, so for
            // girl the names are girlSkin, girlCircleTransform, girlShadowCircleTransform,
            // girlHat, girlHair, girlAntr, girlLantern, girlGlow and girlLight.
            foreach (var kind in new[] { "boy", "girl", "robot" })
            {
                LoginScene.Set(m, kind + "Skin", new Material(Shader.Find("Standard")));
                var body = new GameObject(kind, typeof(Animator)).transform;
                body.SetParent(t);
                new GameObject("Mesh").transform.SetParent(body);
                var circle = body.gameObject.AddComponent<CircleTransform>();
                // Enum.Parse needs the lower-case names above to match Character.Type's members
                // exactly, or it throws and the screen is never built.
                s.Circles[(int)System.Enum.Parse<Character.Type>(kind)] = circle;
                LoginScene.Set(m, kind + "CircleTransform", circle);
                LoginScene.Set(m, kind + "ShadowCircleTransform", Add<SpriteRenderer>(kind + " Shadow", t).gameObject.AddComponent<CircleTransform>());
                foreach (var part in new[] { "Hat", "Hair" })
                {
                    var filter = Add<MeshFilter>(kind + " " + part, body);
                    filter.gameObject.AddComponent<MeshRenderer>();
                    LoginScene.Set(m, kind + part, filter);
                }
                LoginScene.Set(m, kind + "Antr", body.GetComponent<Animator>());
                var lantern = Add<MeshRenderer>(kind + " Lantern", body);
                lantern.sharedMaterial = new Material(Shader.Find("Standard"));
                LoginScene.Set(m, kind + "Lantern", lantern.gameObject);
                LoginScene.Set(m, kind + "Glow", Add<SpriteRenderer>(kind + " Glow", body));
                LoginScene.Set(m, kind + "Light", Add<Light>(kind + " Light", body));
            }
            // The three starting angles are 120 degrees apart, and the carousel test expects
            // whichever kind is selected to end at 270, the angle Circles[0] starts with.
            s.Circles[0].Pangle = 270;
            s.Circles[1].Pangle = 150;
            s.Circles[2].Pangle = 30;
            // The grid is nested Scroll, then Viewport, then Options; the manager gets the grid
            // itself and OptionAt reads its children by index.
            s.Options = Add<GridLayoutGroup>("Options", Add<RectTransform>("Viewport", Add<ScrollRect>("Scroll", t).transform)).GetComponent<RectTransform>();
            for (int i = 0; i < 8; i++)
            {
                var option = Add<Image>("Option " + i, s.Options).gameObject;
                option.AddComponent<Button>();
                var o = option.AddComponent<Option>();
                o.sprt = Add<Image>("Sprite", option.transform);
                o.unsaturatedSprt = Add<Image>("Unsaturated", option.transform);
                o.locked = Add<Image>("Locked", option.transform).gameObject;
                // Option.OnClick is reached only through this listener; the tab tests fire it with
                // onClick.Invoke, which skips StandInClick's interactable check.
                option.GetComponent<Button>().onClick.AddListener(o.OnClick);
            }
            LoginScene.Set(m, "options", s.Options);
            LoginScene.Set(m, "chest", new GameObject("Chest"));
            LoginScene.Set(m, "toCityeBtn", Add<Button>("To City", t));
            LoginScene.Set(m, "personalizationInventory", s.Avatars);
            LoginScene.Set(m, "continueButton", Add<Button>("Continue", t));

            s.UI = root.AddComponent<UIManager>();
            var ui = s.UI;
            s.Selector = Add<RectTransform>("Character Selector", t).gameObject;
            s.Personalizing = Add<RectTransform>("Character Personalization", t).gameObject;
            // The personalization panel, Blocker and customization panel start hidden; tests read
            // their activeSelf to tell which stage is showing, and Blocker going inactive again
            // marks the end of a carousel turn.
            s.Personalizing.SetActive(false);
            s.Name = Add<TMP_InputField>("Name", s.Personalizing.transform);
            s.Blocker = Add<RectTransform>("Blocker", t).gameObject;
            s.Blocker.SetActive(false);
            s.Customization = Add<RectTransform>("Panel Customizacion", t);
            s.Customization.gameObject.SetActive(false);
            s.Send = Add<Button>("Send", s.Personalizing.transform);
            LoginScene.Set(ui, "characterSelector", s.Selector);
            LoginScene.Set(ui, "characterPersonalization", s.Personalizing);
            LoginScene.Set(ui, "nameInputField", s.Name);
            LoginScene.Set(ui, "itemSelector", Add<RectTransform>("Item Selector", t));
            LoginScene.Set(ui, "selector", Add<RectTransform>("Selector", t));
            LoginScene.Set(ui, "selectorRose", Add<RectTransform>("Selector Rose", t));
            foreach (var b in new[] { "bodyBtn", "ClothsBtn", "ExtraBtn" })
            {
                LoginScene.Set(ui, b, Add<Image>(b, t));
            }
            LoginScene.Set(ui, "leftArrow", new GameObject("Left"));
            LoginScene.Set(ui, "rightArrow", new GameObject("Right"));
            LoginScene.Set(ui, "panelCustomizacion", s.Customization);
            LoginScene.Set(ui, "customizacionContinueBtn", Add<Button>("Continue", s.Customization).gameObject);
            LoginScene.Set(ui, "panelPersonalizacion", Add<RectTransform>("Panel Personalizacion", t));
            LoginScene.Set(ui, "personalizationContinueBtn", Add<Button>("Continue P", t).gameObject);
            LoginScene.Set(ui, "personalizationCleanBtn", Add<Button>("Clean", t).gameObject);
            LoginScene.Set(ui, "block", new GameObject("Block"));
            LoginScene.Set(ui, "cmCharacter", new GameObject("Camera").AddComponent<Camera>());
            LoginScene.Set(ui, "contexMenuBtns", Add<RectTransform>("Context", t));
            // Four context buttons whose targetGraphic is their label, so a test can cast it to
            // TextMeshProUGUI and read the tab name, as the robot test does with button 1.
            var buttons = new Button[4];
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = Add<Button>("Context " + i, t);
                buttons[i].targetGraphic = Add<TextMeshProUGUI>("Text", buttons[i].transform);
            }
            LoginScene.Set(ui, "contexBtns", buttons);
            LoginScene.Set(ui, "separator", Add<RectTransform>("Separator", t));
            LoginScene.Set(ui, "containerSelected", Add<RectTransform>("Selected", t));
            LoginScene.Set(ui, "blocker", s.Blocker);
            LoginScene.Set(ui, "personalizationManager", m);
            LoginScene.Set(ui, "customizationInstructions", new GameObject("Instructions"));
            LoginScene.Set(ui, "buttonSendQuestion", s.Send);
            LoginScene.Set(ui, "titleName", Add<RectTransform>("Title", t));
            LoginScene.Set(ui, "parentNamePersonalization", Add<RectTransform>("Name Parent", t));
            LoginScene.Set(ui, "Robottexture", new Texture2D(1, 1));
            var questions = Add<RectTransform>("Questions", s.Personalizing.transform);
            for (int q = 0; q < 5; q++)
            {
                var question = Add<RectTransform>("Question " + q, questions).gameObject;
                // Only the first question starts active; the questionnaire tests expect a
                // successful send to hide it and show the next one.
                question.SetActive(q == 0);
                var qp = question.AddComponent<QuestionPersonalization>();
                LoginScene.Set(qp, "pointsParticle", Add<ParticleSystem>("Particles", question.transform));
                LoginScene.Set(qp, "feedBackButtonCompleted", Add<ParticleSystem>("Completed", question.transform));
                LoginScene.Set(qp, "numberPointstxt", s.Points);
                var drops = new TMP_Dropdown[4];
                for (int d = 0; d < 4; d++)
                {
                    drops[d] = Add<TMP_Dropdown>("Drop " + d, question.transform);
                    // Each dropdown offers the values 0 to 4; the questionnaire tests expect the
                    // points text to equal 10 minus the chosen values.
                    drops[d].AddOptions(new System.Collections.Generic.List<string> { "0", "1", "2", "3", "4" });
                }
                LoginScene.Set(qp, "myArrayDrops", drops);
                LoginScene.Set(qp, "uiManager", ui);
                // Four colours, one per dropdown in order; the lantern test expects green, the
                // colour at index 1, where the dropdown holding 4 sits.
                LoginScene.Set(qp, "colors", new[] { Color.red, Color.green, Color.blue, Color.yellow });
                s.Questions[q] = question;
            }
            LoginScene.Set(ui, "questions", s.Questions);
            LoginScene.Set(ui, "textPoints", new[] { s.Points });
            s.Proving = root.AddComponent<PersonalizationProving>();
            LoginScene.Set(s.Proving, "boyAccesories", new GameObject("Boy Accessories"));
            root.SetActive(true);
            return s;
        }

        static Screen SignedInScreen()
        {
            bool loaded = false;
            GameData.Load(() => loaded = true);
            Assert.True(Until(() => loaded), string.Join("\n", Debug.StandInLog));
            return BuildScreen();
        }

        /// <summary>
        /// Lets a second pass before looking, then closes at most ten banners, each followed by
        /// another second, so a banner that keeps reopening can't hang the test.
        /// </summary>
        static void CloseBanners()
        {
            StandIn.Run(1f);
            for (int i = 0; i < 10 && BannerText() != null; i++)
            {
                Banner._Instance.CloseBanner(true);
                StandIn.Run(1f);
            }
        }

        static Option OptionAt(Screen s, int i) => s.Options.GetChild(i).GetComponent<Option>();

        [Fact]
        public void LocalFinalSaveWritesThePersonalizationFileThenOpensTheTutorial()
        {
            LocalSave();
            new GameObject("Log", typeof(LogConfiguration));
            // The file is written with an empty JSON object before loading so it exists, and the
            // test later reads the name and sex back from it.
            string file = Application.persistentDataPath + "/Ulumina Personalization.json";
            File.WriteAllText(file, "{}");
            GameData.Load();
            var s = BuildScreen();
            StandIn.Frame();
            s.Manager.Pcharacter = Character.Type.girl;
            s.Manager.Pgirl.sex = 1;
            s.Manager.Pgirl.shirt = 2;
            s.Name.text = "Ana";
            // The flat inventory is built before the final save, as in the server save test below.
            Inventory.GetInventory().CreateFlatInventory();
            var done = Add<Button>("Done", s.UI.transform);
            done.onClick.AddListener(s.UI.ToCity);
            // StandInClick only clicks an active, enabled and interactable button; this one calls
            // ToCity, and the test waits up to 15 seconds for the Tutorial scene to become active.
            done.StandInClick();
            Assert.True(Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial", 15f));
            // The local file keeps the plain name, whereas the server save test expects a name
            // starting with Ana#.
            Assert.Contains("\"name\":\"Ana\",\"sex\":1", File.ReadAllText(file));
            Assert.Equal(2, LogConfiguration.instance.Ppersonalization.shirt);
            Assert.DoesNotContain(Debug.StandInLog, l => l.StartsWith("[error]"));
        }

        [Fact]
        public void DraggingTurnsTheShownAvatar()
        {
            SignIn();
            var s = SignedInScreen();
            StandIn.Frame();
            var turn = s.UI.gameObject.AddComponent<Turn>();
            LoginScene.Set(turn, "boy", s.Circles[0].transform);
            LoginScene.Set(turn, "girl", s.Circles[1].transform);
            LoginScene.Set(turn, "robot", s.Circles[2].transform);
            // Speed 0.5 halves the drag: a delta of -40 on x turns by 20 degrees.
            LoginScene.Set(turn, "speed", 0.5f);
            LoginScene.Set(turn, "personalizationManager", s.Manager);
            s.Manager.Pcharacter = Character.Type.girl;
            // Only the selected kind turns: the girl's circle reaches 20 while the boy's stays at
            // 0, and the girl's shadow turns the other way to 340, that is -20 wrapped into 0 to
            // 360.
            turn.OnDrag(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { delta = new Vector2(-40f, 0f) });
            Assert.Equal(20f, s.Circles[1].transform.localEulerAngles.y, 3);
            Assert.Equal(0f, s.Circles[0].transform.localEulerAngles.y, 3);
            Assert.Equal(90f, s.Manager.PgirlShadowCircleTransform.Pangle);
            Assert.Equal(340f, s.Manager.PgirlShadowCircleTransform.transform.localEulerAngles.y, 3);
        }

        [Fact]
        public void CharacterDressesFromTheSavedLookAndEyesChangeCell()
        {
            LocalSave();
            // A saved boy look (sex 0); the asserts below map its indexes to parts: hat 1 Cap,
            // hair 0 Short Hair, shirt 1 Hoodie, pant 2 Cargo Pants, accessorie 2 Scarf and skin 1
            // the colour of boySkins[1].
            File.WriteAllText(Application.persistentDataPath + "/Ulumina Personalization.json",
                "{\"name\":\"Ana\",\"sex\":0,\"skin\":1,\"hair\":0,\"shirt\":1,\"pant\":2,\"shoes\":0,\"hat\":1,\"accessorie\":2}");
            var avatar = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Personalization Inventory"));
            // The avatar stays inactive while the Character is wired, so its start-up runs only at
            // SetActive(true), after which the saved look is expected to be worn.
            avatar.SetActive(false);
            var character = avatar.AddComponent<Character>();
            GameObject Part<T>(string kind, string name) where T : Component
            {
                var part = new GameObject(name);
                part.transform.SetParent(avatar.transform.Find(kind));
                part.AddComponent<T>();
                return part;
            }
            foreach (var kind in new[] { "Boy", "Girl", "Robot" })
            {
                string k = kind.ToLower();
                LoginScene.Set(character, k, avatar.transform.Find(kind).gameObject);
                LoginScene.Set(character, k + "Hat", Part<MeshFilter>(kind, "Hat"));
                avatar.transform.Find(kind + "/Hat").gameObject.AddComponent<MeshRenderer>();
                var skin = Part<SkinnedMeshRenderer>(kind, "Skin");
                skin.GetComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                LoginScene.Set(character, k + "Skin", skin);
                // Robot has no hair part, so no robotHair reference is handed over.
                if (kind != "Robot")
                {
                    LoginScene.Set(character, k + "Hair", Part<MeshFilter>(kind, "Hair"));
                    avatar.transform.Find(kind + "/Hair").gameObject.AddComponent<MeshRenderer>();
                }
            }
            LoginScene.Set(character, "materialsConfigurations", new Utilities.MaterialsConfigurations());
            avatar.SetActive(true);

            var boy = avatar.transform.Find("Boy");
            Assert.False(avatar.transform.Find("Girl").gameObject.activeSelf);
            Assert.Equal("Cap", boy.Find("Hat").GetComponent<MeshFilter>().sharedMesh.name);
            Assert.Equal("Short Hair", boy.Find("Hair").GetComponent<MeshFilter>().sharedMesh.name);
            Assert.True(boy.Find("Hoodie").gameObject.activeSelf);
            Assert.False(boy.Find("T-Shirt").gameObject.activeSelf);
            Assert.True(boy.Find("Cargo Pants").gameObject.activeSelf);
            Assert.True(boy.Find("Scarf").gameObject.activeSelf);
            Assert.Equal(avatar.GetComponent<Inventory>().boySkins[1].color, boy.Find("Skin").GetComponent<SkinnedMeshRenderer>().sharedMaterial.GetColor("_ColorTint"));

            // Dressing again switches parts: shirt 2 shows the Striped Shirt and hides the Hoodie,
            // accessorie 0 hides the Scarf, and hair 2 under hat 2 is expected as the Curly Hair
            // Flat mesh.
            character.Dress(new Personalization.Personalization { sex = 0, hair = 2, hat = 2, shirt = 2, accessorie = 0 });
            Assert.True(boy.Find("Striped Shirt").gameObject.activeSelf);
            Assert.False(boy.Find("Hoodie").gameObject.activeSelf);
            Assert.False(boy.Find("Scarf").gameObject.activeSelf);
            Assert.Equal("Curly Hair Flat", boy.Find("Hair").GetComponent<MeshFilter>().sharedMesh.name);

            var eyes = new GameObject("Eyes");
            eyes.SetActive(false);
            eyes.AddComponent<MeshRenderer>();
            var setter = eyes.AddComponent<EyeSetter>();
            setter.width = 4;
            setter.height = 4;
            var configuration = ScriptableObject.CreateInstance<EyeRandomSolverConfiguration>();
            // Two cells on the 4 by 4 eye sheet: blink at (3, 0) and happy at (1, 2).
            configuration.expressions = new System.Collections.Generic.List<Expression> { new Expression { name = "blink", x = 3, y = 0 }, new Expression { name = "happy", x = 1, y = 2 } };
            var solver = eyes.AddComponent<EyeRandomSolver>();
            LoginScene.Set(solver, "configuration", configuration);
            LoginScene.Set(solver, "probabilityCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f)));
            LoginScene.Set(solver, "blinkName", "blink");
            // With blink excluded, happy is the only other expression; the asserts expect the
            // setter to reach the blink cell within 5 seconds and then happy's cell within 1 more.
            LoginScene.Set(solver, "excludedExpressions", new[] { "blink" });
            eyes.SetActive(true);
            Assert.True(Until(() => setter._CurrentIndex == (3, 0), 5f));
            Assert.True(Until(() => setter._CurrentIndex == (1, 2), 1f));
            var block = new MaterialPropertyBlock();
            eyes.GetComponent<MeshRenderer>().GetPropertyBlock(block, 0);
            // The chosen cell reaches the renderer's property block as _OffX 1 and _OffY 2, the x
            // and y of happy.
            Assert.Equal(1f, block.GetFloat("_OffX"));
            Assert.Equal(2f, block.GetFloat("_OffY"));

            var head = new GameObject("Head");
            var effector = new GameObject("Eye Effector").transform;
            effector.SetParent(head.transform);
            // The effector is found by the name set in the configuration below; the asserts expect
            // its position to pick the cell, (1, 3) here and (2, 0) after it moves to (-1, -1).
            effector.localPosition = new Vector3(0.5f, 1.5f, 0f);
            var animated = new GameObject("Animated Eyes");
            animated.SetActive(false);
            animated.transform.SetParent(head.transform);
            animated.AddComponent<MeshRenderer>();
            var animatedSetter = animated.AddComponent<EyeSetter>();
            animatedSetter.width = 4;
            animatedSetter.height = 4;
            var animation = ScriptableObject.CreateInstance<EyeAnimationSolverConfiguration>();
            animation.effector = "Eye Effector";
            animation.motionRange = 2f;
            animation.effectorAxisX = UnityEngine.Animations.Axis.X;
            animation.effectorAxisY = UnityEngine.Animations.Axis.Y;
            LoginScene.Set(animated.AddComponent<EyeAnimationSolver>(), "config", animation);
            animated.SetActive(true);
            StandIn.Frame();
            Assert.Equal((1, 3), animatedSetter._CurrentIndex);
            effector.localPosition = new Vector3(-1f, -1f, 0f);
            StandIn.Frame();
            Assert.Equal((2, 0), animatedSetter._CurrentIndex);
        }

        [Fact]
        public void NameAndQuestionnaireColourTheLantern()
        {
            SignIn();
            var s = SignedInScreen();
            // sexElection 0 goes with the boy fields this test reads at its end, such as
            // boyLantern.
            GameData.Current.sexElection = 0;
            StandIn.Frame();
            s.Customization.gameObject.SetActive(true);
            // With the name still empty, moving on is refused: the Name Error banner shows and the
            // customization panel stays open.
            s.UI.ToCustomization();
            Assert.True(Until(() => BannerText() == Message("Name Error")));
            Assert.True(s.Customization.gameObject.activeSelf);
            CloseBanners();

            s.Name.text = "Ana";
            s.UI.ToCustomization();
            Assert.False(s.Customization.gameObject.activeSelf);
            CloseBanners();
            var drops = s.Questions[0].GetComponent<QuestionPersonalization>()._MyArrayDrops;
            // Worked case: drops[0] takes 4, then drops[1] takes 4 too and drops[0] falls back to
            // 0, so only 4 is spent and the points text reads 10 - 4 = 6.
            drops[0].value = 4;
            drops[1].value = 4;
            Assert.Equal(0, drops[0].value);
            Assert.Equal("6", s.Points.text);
            var send = s.Send;
            send.onClick.AddListener(s.UI.ToCity);
            // Points are still left, so the send only brings the Send Warning banner.
            send.StandInClick();
            Assert.True(Until(() => BannerText() == Message("Send Warning")));

            // Now the four values are 3, 4, 2 and 1, which add up to 10, so no points remain and
            // the send goes through.
            drops[0].value = 3;
            drops[2].value = 2;
            drops[3].value = 1;
            Assert.Equal("0", s.Points.text);
            send.StandInClick();
            Assert.True(Until(() => s.Questions[1].activeSelf));
            Assert.False(s.Questions[0].activeSelf);
            var lantern = Field<GameObject>(s.Manager, "boyLantern");
            Assert.Equal(Color.green, lantern.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_Color"));
            // The server account keeps the answer under key 14 with the values in dropdown order.
            Assert.Contains(Server.FindAccount("player@example.com").Answers, a => a.Key == "14" && a.Value.Contains("[3,4,2,1]"));
            Assert.Equal(1, GameData.Current.initialQuestions);
        }

        [Fact]
        public void LocalQuestionnaireAdvancesOnSend()
        {
            LocalSave();
            new GameObject("Log", typeof(LogConfiguration));
            GameData.Load();
            var s = BuildScreen();
            GameData.Current.sexElection = 0;
            StandIn.Frame();
            s.Name.text = "Ana";
            s.UI.ToCustomization();
            CloseBanners();
            var drops = s.Questions[0].GetComponent<QuestionPersonalization>()._MyArrayDrops;
            for (int d = 0; d < 4; d++)
            {
                // Values 1, 2, 3 and 4 add up to 10, spending every point.
                drops[d].value = d + 1;
            }
            Assert.Equal("0", s.Points.text);
            s.Send.onClick.AddListener(s.UI.ToCity);
            s.Send.StandInClick();
            Assert.True(Until(() => s.Questions[1].activeSelf));
            Assert.True(s.Send.interactable);
            Assert.Equal(1, GameData.Current.initialQuestions);
        }

        [Fact]
        public void RobotExtrasTabOffersTheAccessoryAfterTheBodyTab()
        {
            SignIn();
            var s = SignedInScreen();
            StandIn.Frame();
            s.Manager.Pcharacter = Character.Type.robot;
            // Extras, then Body, then Extras again; after this order the second context button is
            // expected to be shown and labelled Accesorio.
            s.UI.Extras(s.Options);
            s.UI.Body(s.Options);
            s.UI.Extras(s.Options);
            var accessory = Field<Button[]>(s.UI, "contexBtns")[1];
            Assert.True(accessory.gameObject.activeSelf);
            Assert.Equal("Accesorio", ((TextMeshProUGUI)accessory.targetGraphic).text);
        }

        [Fact]
        public void TabsEquipOwnedItemsAndRefuseRestrictedOnes()
        {
            SignIn();
            var s = SignedInScreen();
            GameData.Current.sexElection = 0;
            StandIn.Frame();
            var m = s.Manager;
            // Skin is the tab open at start, so option 2 picks skin 2 and the boy's skin material
            // takes that flat inventory colour.
            Assert.Equal(Inventory.Type.skin, m.Pitem);
            OptionAt(s, 2).GetComponent<Button>().onClick.Invoke();
            Assert.Equal(2, m.Pboy.skin);
            Assert.Equal(FlatInventory.instance.skins[2].color, m.PboySkin.GetColor("_ColorTint"));

            s.UI.Extras(s.Options);
            Assert.Equal(Inventory.Type.hat, m.Pitem);
            // Hat 1 is not obtained yet, so its option shows the lock and its button is not
            // interactable.
            Assert.True(OptionAt(s, 1).locked.activeSelf);
            Assert.False(OptionAt(s, 1).GetComponent<Button>().interactable);
            FlatInventory.instance.hats.ForEach(hat => hat.obtained = true);
            FlatInventory.instance.accessories.ForEach(accessory => accessory.obtained = true);
            // Every hat and accessory is now marked obtained; context button 0 opens the hats
            // again so option 2 can be picked, giving the Top Hat mesh.
            s.UI.OnClick(0);
            OptionAt(s, 2).GetComponent<Button>().onClick.Invoke();
            Assert.Equal(2, m.Pboy.hat);
            var hat = Field<MeshFilter>(m, "boyHat");
            Assert.Equal("Top Hat", hat.sharedMesh.name);

            s.UI.OnClick(1);
            Assert.Equal(Inventory.Type.accessorie, m.Pitem);
            OptionAt(s, 1).GetComponent<Button>().onClick.Invoke();
            Assert.Equal(1, m.Pboy.accessorie);
            // Before the restrictions are set up, the accessory option's isAvailable is still
            // null.
            Assert.Null(OptionAt(s, 2).isAvailable);
            s.Proving.SetUp(Resources.Load<Restrictions>("Restrictions").restrictions, m);
            s.Proving.SetCharacter(Character.Type.boy);
            // After this restriction is added, choosing accessory 2 while hat 2 is worn is
            // refused: the accessory stays 1 and the restriction banner shows.
            s.Proving.AddRestrictedType(Inventory.Type.accessorie, Inventory.Type.hat, 2);
            OptionAt(s, 2).GetComponent<Button>().onClick.Invoke();
            Assert.Equal(1, m.Pboy.accessorie);
            Assert.True(Until(() => BannerText() == "Parece que alguna de tus prendas cuenta con restricciones."));
        }

        [Fact]
        public void FinalSavePostsTheAvatarHashesTheNameAndGoesToTheTutorial()
        {
            SignIn();
            var s = SignedInScreen();
            StandIn.Frame();
            s.Customization.gameObject.SetActive(true);
            s.Manager.Pboy.hat = 1;
            s.Name.text = "Ana";
            Inventory.GetInventory().CreateFlatInventory();
            var done = Add<Button>("Done", s.Customization);
            done.onClick.AddListener(s.UI.ToCity);
            done.StandInClick();
            Assert.True(Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial", 15f));
            var account = Server.FindAccount("player@example.com");
            Assert.Contains("\"hat\":1", account.Personalization);
            // The name is saved with a suffix after #, both in LogConfiguration and in the
            // account, while the local save keeps it plain.
            Assert.StartsWith("Ana#", LogConfiguration.instance.Ppersonalization.name);
            Assert.Contains("\"name\":\"Ana#", account.Personalization);
            Assert.NotNull(account.PersonalizationInventory);
            Assert.Contains("\"personalizationEnded\":true", account.Game);
        }

        [Fact]
        public void CarouselTurnsTheKindsAndConfirmingStoresIt()
        {
            SignIn();
            var s = SignedInScreen();
            StandIn.Frame();
            Assert.Equal(Character.Type.boy, s.Manager.Pcharacter);

            // Each pair is a move sense and the kind expected after it: three steps forward go
            // girl, robot and back to boy, one step back goes to robot.
            foreach (var (sense, kind) in new[] { (1, Character.Type.girl), (1, Character.Type.robot), (1, Character.Type.boy), (-1, Character.Type.robot) })
            {
                s.UI.Move(sense);
                // Blocker going inactive is taken as the end of the turn; then the selected kind's
                // circle must sit at 270.
                Assert.True(Until(() => !s.Blocker.activeSelf));
                Assert.Equal(kind, s.Manager.Pcharacter);
                Assert.Equal(270f, s.Circles[(int)kind].Pangle);
            }

            s.UI.QuestionAboutToSendToNomarlPersonalization();
            // Confirming the popup moves from the selector to personalization and stores the robot
            // choice as sexElection 2 in GameData, LogConfiguration and the server account.
            YesNoPopUp._instance.Yes();
            Assert.True(Until(() => s.Personalizing.activeSelf));
            Assert.False(s.Selector.activeSelf);
            Assert.Equal(2, GameData.Current.sexElection);
            Assert.Equal(2, LogConfiguration.instance.Ppersonalization.sex);
            Assert.Contains("\"sexElection\":2", Server.FindAccount("player@example.com").Game);
            Assert.False(s.Circles[0].gameObject.activeSelf);
            Assert.Equal(Inventory.Type.skin, s.Manager.Pitem);
        }

        [Fact]
        public void RandomUnownedItemIsSavedToTheServerAndFlattened()
        {
            SignIn();
            LogConfiguration.instance.Ppersonalization = new Personalization.Personalization { sex = 0 };
            // Asks for a random boy hat with true as third argument; the item comes back obtained
            // and is saved to the server's inventory as its sprite name mapped to True.
            var item = Inventory.GetInventory().GetRandomItem(Character.Type.boy, Inventory.Type.hat, true);
            Assert.True(item.obtained);
            Assert.True(Until(() => FlatInventory.instance != null));
            Assert.Contains("{\"" + item.sprite.name + "\":\"True\"}", Server.FindAccount("player@example.com").PersonalizationInventory);
            // The flat inventory stores sprite paths, so the obtained hat is matched by a path
            // ending in / and the sprite name.
            Assert.Contains(FlatInventory.instance.hats, hat => hat.obtained && hat.sprite.EndsWith("/" + item.sprite.name));

            var last = FlatInventory.instance.GetRandomItem(Inventory.Type.hat);
            Assert.False(last.obtained);
            Assert.NotEqual(item.sprite.name, last._sprite.name);
            last.obtained = true;
            // The test relies on one unowned hat being left: once it is marked obtained,
            // GetRandomItem has none to give and returns null.
            Assert.Null(FlatInventory.instance.GetRandomItem(Inventory.Type.hat));
        }

        [Fact]
        public void LocalInventoryIsSavedToItsFileAndLoadedBack()
        {
            LocalSave();
            new GameObject("Log", typeof(LogConfiguration));
            LogConfiguration.instance.Ppersonalization = new Personalization.Personalization { sex = 1 };
            var inventory = Inventory.GetInventory();
            inventory.girlShirts[2].obtained = true;
            inventory.Save(Character.Type.girl);
            string file = Application.persistentDataPath + "/Belvivex Personalization Inventory.json";
            // The girl's shirt 2 is expected in the file as Tank Top mapped to True.
            Assert.Contains("{\"Tank Top\":\"True\"}", File.ReadAllText(file));

            // Reset and a fresh setup before loading, so what is read back comes from the file
            // written above.
            StandIn.Reset();
            LocalSave();
            new GameObject("Log", typeof(LogConfiguration));
            LogConfiguration.instance.Ppersonalization = new Personalization.Personalization { sex = 1 };
            bool done = false;
            Inventory.GetInventory().Load(() => done = true);
            // Checked without Until: in local mode the callback is expected to have run before
            // Load returns.
            Assert.True(done);
            Assert.True(FlatInventory.instance.shirts[2].obtained);
            Assert.False(FlatInventory.instance.shirts[1].obtained);
        }
    }
}
