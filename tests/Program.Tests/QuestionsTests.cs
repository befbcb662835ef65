/*
 * Integration tests for the city's question flows: street drag-and-drop and button questions, the
 * gender and figure questions, the answered counter and the lighthouses. Each test builds the
 * scene objects it needs in code, mostly on inactive GameObjects so their startup runs only once
 * fields are set. It then drives the UI calls directly and advances time with StandIn.Frame,
 * StandIn.Run and Until. Results are checked on the test server's account (posted answers, coins,
 * saved game) and on GameData.Current, so most tests first call Play or SignIn and LoadGameData.
 */
using System.Linq;
using City;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs G1–G7: street questions, figure and gender questions, the answered counter and the lighthouses.
    /// </summary>
    public class QuestionsTests : GameTest
    {
        /// <summary>
        /// The test account on the in-process server, read fresh on each access so assertions see
        /// answers, coins and saved game posted since the last look.
        /// </summary>
        GameServer.Account Me => Server.FindAccount("player@example.com");

        /// <summary>Signs in, enters the city scene and loads the saved game, as the city finds it.</summary>
        void Play()
        {
            // Order matters: the scene load needs a signed-in player, and one frame lets the
            // scene's objects start before the saved game is applied to them.
            SignIn();
            SceneManager.LoadScene("Ulumina 1");
            StandIn.Frame();
            LoadGameData();
        }

        /// <summary>
        /// Shorthand for Make with no field values: creates a GameObject named name under parent
        /// and returns the added component.
        /// </summary>
        static T Ui<T>(string name, Transform parent) where T : Component => Make<T>(name, parent);

        /// <summary>The city HUD parts a question pays into: focus dimmer, reward popup and the n/52 counter.</summary>
        static QuestionCounter Hud(string count = "0/52")
        {
            // The canvas is named "Canvas City"; every HUD part below is parented under it.
            var canvas = Make<Canvas>("Canvas City");
            Make<FocusObjectUI>("Focus", canvas.transform, ("focusPanel", Ui<Image>("Dimmer", canvas.transform)));
            // The 50 set here is the amount the answer test expects to be added to the account's
            // coins after a question is answered.
            Make<QuestionRewardPopup>("Reward", canvas.transform, ("coinAmount", 50),
                ("quantityText", Ui<TextMeshProUGUI>("Quantity", canvas.transform)), ("btnImage", Ui<Image>("Button", canvas.transform)));
            var text = Ui<TextMeshProUGUI>("Count", canvas.transform);
            // The starting text lets a test begin from a given count; the button test starts at
            // "3/52" and expects "4/52" after one answer.
            text.text = count;
            return Make<QuestionCounter>("Counter", canvas.transform, ("countTxt", text), ("imag", Ui<Image>("Bar", canvas.transform)));
        }

        /// <summary>A drag-and-drop question popup (the street prefab): options to drop on, values to drag.</summary>
        internal static (DragDropContainer popup, QuestionContainer container, Dragger dragger) QuestionPopup(bool buttons = false)
        {
            var prefabs = new GameObject("Prefabs");
            // Kept inactive so the option and value templates never run their own startup; they
            // exist only to be copied by the question container.
            prefabs.SetActive(false);
            var option = new GameObject("Option", typeof(RectTransform));
            option.transform.SetParent(prefabs.transform);
            option.AddComponent<AnswerOption>();
            option.AddComponent<Button>();
            if (buttons)
            {
                // With buttons the options become clickable answers and the popup gets no
                // draggable values (answerValuePrefab is null below).
                option.AddComponent<AnswerButton>();
            }

            // Child order is relied on: Frame is child 0 and the text is child 1, which is why the
            // text component goes on GetChild(1) and the trait test reads GetChild(1) for an
            // option label.
            new GameObject("Frame", typeof(RectTransform)).transform.SetParent(option.transform);
            new GameObject("answerOptionTxt", typeof(RectTransform)).transform.SetParent(option.transform);
            option.transform.GetChild(1).gameObject.AddComponent<TextMeshProUGUI>();
            var value = new GameObject("Value", typeof(RectTransform));
            value.transform.SetParent(prefabs.transform);
            var draggable = value.AddComponent<SimpleDraggable>();
            // Each of the four named TransformState fields gets its own new instance rather than
            // one shared object.
            foreach (var state in new[] { "grabState", "droppedStatePositive", "droppedStateNegative", "dragState" })
            {
                LoginScene.Set(draggable, state, new TransformState());
            }

            value.AddComponent<AnswerValue>();
            new GameObject("ValueText", typeof(RectTransform)).transform.SetParent(value.transform);
            value.transform.GetChild(0).gameObject.AddComponent<TextMeshProUGUI>();

            // Built inactive so no component on it starts until all fields are wired; activation
            // on the last step starts them together.
            var root = new GameObject("Question Popup", typeof(RectTransform), typeof(Canvas));
            root.SetActive(false);
            var options = Ui<GridLayoutGroup>("Options", root.transform).transform as RectTransform;
            var values = Ui<RectTransform>("Values", root.transform);
            // The spacer becomes child 0 of Values, so the draggable values created later start at
            // child index 1; the drag loops use GetChild(i + 1) for this reason.
            Ui<RectTransform>("Layout Spacer", values);
            var dragger = Make<Dragger>("Dragger", root.transform, ("touchableArea", root.transform as RectTransform));
            var container = Make<QuestionContainer>("Container", root.transform, ("questionTxt", Ui<TextMeshProUGUI>("Question", root.transform)),
                ("answerOptionPrefab", option), ("answerOptionsContainer", options), ("answerValuePrefab", buttons ? null : value),
                ("answerValuesContainer", values), ("sendBtn", Ui<RectTransform>("Send", root.transform).gameObject), ("dragger", dragger));
            // Added last, after the container, while the root is still inactive.
            var popup = root.AddComponent<DragDropContainer>();
            root.SetActive(true);
            return (popup, container, dragger);
        }

        /// <summary>
        /// A street question handler with the given question path and no parameters; the path is
        /// the id that appears in the posted JSON, e.g. path "1" posts "id":"1".
        /// </summary>
        static QuestionPopupHandler StreetQuestion(string id, string path) =>
            Make<QuestionPopupHandler>("Question " + id, null, ("questionPath", path), ("questionParams", new string[0]));

        [Fact]
        public void DraggedAnswerIsPostedCountedStoredAndPaid()
        {
            Play();
            var counter = Hud();
            int coins = Me.Coins;
            var handler = StreetQuestion("q1", "1");
            // The indexer id is the key the answer is stored under in _UnansweredQuestions,
            // asserted false after answering.
            handler.GetComponent<GameObjectIndexer>().id = "q1";
            var (popup, container, dragger) = QuestionPopup();
            handler.InitCallback(popup.gameObject);
            // One frame lets the popup build its options and values from the loaded question
            // before the test reads them.
            StandIn.Frame();

            var values = container.transform.parent.Find("Values");
            var options = container.transform.parent.Find("Options");
            // The question at path "1" yields four options, so four values are dragged below.
            Assert.Equal(4, options.childCount);
            for (int i = 0; i < 4; i++)
            {
                // Value i sits at child i + 1 because child 0 is the layout spacer; each value is
                // grabbed and dropped on option i.
                var value = values.GetChild(i + 1).GetComponent<SimpleDraggable>();
                var option = options.GetChild(i).GetComponent<AnswerOption>();
                value.OnGrab(dragger);
                value.OnDrop(option.transform, option, option.name);
            }

            popup.Send();
            // Sending is not immediate; Until keeps advancing until the handler hides itself.
            Assert.True(Until(() => !handler.gameObject.activeSelf));
            // Dropping the values in order on options 0 to 3 is expected to post the answers
            // [4,3,2,1].
            Assert.Equal("{\"id\":\"1\",\"answers\":[4,3,2,1]}", Me.Answers.Single().Value);
            Assert.Equal(1, GameData.Current._AnsweredQuestions);
            Assert.False(GameData.Current._UnansweredQuestions["q1"]);
            Assert.Equal("1/52", counter.countTxt.text);
            Assert.True(QuestionRewardPopup._IsOpen);
            // Coins arrive later than the other effects, so they are polled rather than checked at
            // once.
            Assert.True(Until(() => Me.Coins == coins + 50));
        }

        [Fact]
        public void PickedButtonIsPostedAsItsPosition()
        {
            Play();
            var counter = Hud("3/52");
            // The counter's own count request is answered before the player answers.
            StandIn.Run(0.5f);
            var handler = StreetQuestion("q2", "1");
            handler.GetComponent<GameObjectIndexer>().id = "q2";
            var (popup, container, _) = QuestionPopup(buttons: true);
            handler.InitCallback(popup.gameObject);
            var options = container.transform.parent.Find("Options");
            // Clicking option index 2 (the third) is expected to post [3], its one-based position,
            // and to make that button non-interactive.
            options.GetChild(2).GetComponent<AnswerButton>().OnClick();
            Assert.False(options.GetChild(2).GetComponent<Button>().interactable);

            popup.Send();
            // The counter goes from the seeded "3/52" to "4/52", waited on because it updates
            // after the post.
            Assert.True(Until(() => counter.countTxt.text == "4/52"));
            Assert.Equal("{\"id\":\"1\",\"answers\":[3]}", Me.Answers.Single().Value);
            Assert.False(handler.gameObject.activeSelf);
        }

        [Fact]
        public void CounterShowsSavedAnswersOpensFinalPanelAt52AndAnsweredQuestionsStayHidden()
        {
            Play();
            for (int i = 1; i <= 51; i++)
            {
                // Seeds answers with keys "1" to "51" directly on the account, so the counter must
                // read the count from the server and show 51/52.
                Me.Answers.Add(new System.Collections.Generic.KeyValuePair<string, string>(i.ToString(), "{\"id\":\"" + i + "\",\"answers\":[1]}"));
            }

            var panel = Ui<RectTransform>("Final Panel Content", null);
            panel.gameObject.SetActive(false);
            Make<FinalPanel>("Final Panel", null, ("panel", panel));
            // An empty starting text, so "51/52" can only come from the server count.
            var counter = Hud("");
            Assert.True(Until(() => counter.countTxt.text == "51/52"));
            // The 52nd answer fills the counter and opens the final panel.
            counter.Add();
            Assert.Equal("52/52", counter.countTxt.text);
            Assert.True(panel.gameObject.activeSelf);
            // A further Add keeps the text at "52/52": the count does not go past the total.
            counter.Add();
            Assert.Equal("52/52", counter.countTxt.text);

            // Marks "answered" as answered in the saved game; "open" has no entry at all.
            GameData.Current._UnansweredQuestions["answered"] = false;
            var answered = Make<GameObjectIndexer>("Answered", null, ("id", "answered"), ("category", LoadableObjectCategory.Question));
            var open = Make<GameObjectIndexer>("Open", null, ("id", "open"), ("category", LoadableObjectCategory.Question));
            // With initializeOnAwake the loader runs at creation and hides the Question-category
            // objects already answered, leaving the rest active.
            Make<QuestionLoader>("Question Loader", null, ("targetCategory", LoadableObjectCategory.Question), ("initializeOnAwake", true));
            Assert.False(answered.gameObject.activeSelf);
            Assert.True(open.gameObject.activeSelf);
        }

        [Fact]
        public void GenderQuestionPicksTextFromGenderAndSendsMaleThenFemaleAnswers()
        {
            // No scene load here: only sign-in and the saved game, which is enough for the
            // question to pick its text.
            SignIn();
            LoadGameData();
            var counter = Hud();
            var question = Make<Question51>("Question 51");
            question.gameObject.AddComponent<GameObjectIndexer>().id = "q51";
            // The question text is loaded asynchronously, so the test waits until it is no longer
            // empty.
            Assert.True(Until(() => question.question != ""));
            // The expected opening is the text variant the question picks from the signed-in
            // account's gender.
            Assert.StartsWith("Cuando era niño", question.question);

            var root = Ui<RectTransform>("Question 51 Popup", null);
            root.gameObject.SetActive(false);
            var yes = Ui<Toggle>("Yes", root);
            var text = Ui<TextMeshProUGUI>("Question", root);
            var send = Ui<RectTransform>("Send", root);
            // The manager is added while root is inactive, so all its fields can be set before it
            // starts on activation.
            LoginScene.Set(root.gameObject.AddComponent<QuestionHMManager>(), "txtQuestion", text);
            var manager = root.GetComponent<QuestionHMManager>();
            LoginScene.Set(manager, "yes", yes);
            LoginScene.Set(manager, "no", Ui<Toggle>("No", root));
            LoginScene.Set(manager, "sendBtn", send.gameObject);
            root.gameObject.SetActive(true);
            StandIn.Frame();
            Assert.Equal(question.question, text.text);
            yes.isOn = true;
            // Half a second lets the send button's appearance finish after the toggle changes.
            StandIn.Run(0.5f);
            Assert.Equal(Vector3.one, send.localScale);

            manager.Send();
            // One send posts two answers, so the counter moves from 0 to "2/52".
            Assert.True(Until(() => counter.countTxt.text == "2/52"));
            // The yes answer is sent as two records in order: first Qmale with [1], then Qfemale
            // with [3].
            Assert.Equal(new[] { "{\"id\":\"Qmale\",\"answers\":[1]}", "{\"id\":\"Qfemale\",\"answers\":[3]}" }, Me.Answers.Select(a => a.Value));
            Assert.False(question.gameObject.activeSelf);
            Assert.False(GameData.Current._UnansweredQuestions["q51"]);
            Assert.True(QuestionRewardPopup._IsOpen);
        }

        [Fact]
        public void FigureQuestionClearsDuplicatesShowsSendForMAndNAndPostsTheFourValues()
        {
            Play();
            // The figure question expects the city set up before its zone handler starts.
            CityTests.City();
            var counter = Hud();
            var zone = new GameObject("Question 23");
            // Inactive until the handler and indexer are both added, so the handler starts with
            // its id already set.
            zone.SetActive(false);
            zone.AddComponent<QuestionFiguresPopUpHandler>();
            zone.AddComponent<GameObjectIndexer>().id = "q23";
            zone.SetActive(true);
            var root = Ui<RectTransform>("Figures Popup", null);
            root.gameObject.SetActive(false);
            var drops = new TMP_Dropdown[4];
            for (int i = 0; i < 4; i++)
            {
                drops[i] = Ui<TMP_Dropdown>("Drop " + i, root);
                // Option 0 is the placeholder, so a value of 0 means no choice; 1 and 2 are the
                // two figures.
                drops[i].AddOptions(new System.Collections.Generic.List<string> { "Selecione una opción", "M", "N" });
            }

            var send = Ui<RectTransform>("Send", root);
            // The send button starts hidden at scale zero; the manager scales it up once the
            // answer is complete.
            send.localScale = Vector3.zero;
            var manager = root.gameObject.AddComponent<ImageQuestionManager>();
            LoginScene.Set(manager, "arrayDropDowns", drops);
            LoginScene.Set(manager, "buttonSendQuestion", send.gameObject);
            // Half a second of run time below is longer than this 0.2 button tween.
            LoginScene.Set(manager, "buttonInTime", 0.2f);
            root.gameObject.SetActive(true);
            StandIn.Frame();

            drops[0].value = 1;
            drops[1].value = 1;
            // Choosing M in a second dropdown clears the first back to the placeholder, so one
            // figure is not picked twice.
            Assert.Equal(0, drops[0].value);
            StandIn.Run(0.5f);
            // With only one M chosen the send button stays hidden.
            Assert.Equal(Vector3.zero, send.localScale);
            drops[3].value = 2;
            StandIn.Run(0.5f);
            // One M and one N are enough: the button shows although two dropdowns are still on the
            // placeholder.
            Assert.Equal(Vector3.one, send.localScale);

            manager.Send();
            Assert.True(Until(() => counter.countTxt.text == "1/52"));
            // The four dropdown values are posted as they stand: [0,1,0,2].
            Assert.Equal("{\"id\":\"23\",\"answers\":[0,1,0,2]}", Me.Answers.Single().Value);
            Assert.False(zone.activeSelf);
            Assert.False(GameData.Current._UnansweredQuestions["q23"]);
            Assert.True(QuestionRewardPopup._IsOpen);
        }

        [Fact]
        public void Question21OffersTheTraitsAnsweredWith4AndSendsTheTraitsQuestion()
        {
            Play();
            var counter = Hud();
            // Seeded answers for questions 14 to 20; the trait for a question is offered when its
            // answers contain a 4, so "[3,2,1,1]" (question 18) leaves slot 4 null.
            var given = new[] { "[1,4,2,3]", "[4,1,2,3]", "[1,2,3,4]", "[1,2,4,4]", "[3,2,1,1]", "[1,2,4,3]", "[4,3,2,1]" };
            for (int i = 0; i < 7; i++)
            {
                Me.Answers.Add(new System.Collections.Generic.KeyValuePair<string, string>((14 + i).ToString(), "{\"id\":\"" + (14 + i) + "\",\"answers\":" + given[i] + "}"));
            }

            var traits = Make<Question21>("Question 21 Data");
            // The traits load asynchronously; the last slot being filled marks the load as done.
            Assert.True(Until(() => traits.answerOptions[6] != null));
            Assert.Equal(new[] { "Visionaria", "Creativa", "Concreta", "Analítica", null, "Sensible", "Racional" }, traits.answerOptions);

            var handler = StreetQuestion("q21", "21");
            handler.GetComponent<GameObjectIndexer>().id = "q21";
            var (popup, container, _) = QuestionPopup(buttons: true);
            handler.InitCallback(popup.gameObject);
            var options = container.transform.parent.Find("Options");
            // Seven options are built although one trait is null.
            Assert.Equal(7, options.childCount);
            Assert.Equal("Analítica", options.GetChild(3).GetChild(1).GetComponent<TMP_Text>().text);
            // Picking option 3 ("Analítica") is expected to post [17], which is 14 + 3, the
            // question that gave that trait.
            options.GetChild(3).GetComponent<AnswerButton>().OnClick();
            popup.Send();
            // Seven seeded answers plus this one give "8/52".
            Assert.True(Until(() => counter.countTxt.text == "8/52"));
            Assert.Equal("{\"id\":\"21\",\"answers\":[17]}", Me.Answers.Last().Value);
        }

        /// <summary>The lighthouse scene parts a visit and the light bar reach.</summary>
        sealed class Tower
        {
            public LighthousePopUpHandler Lighthouse;
            public LighthouseOff Off;
            public AscensorManager Elevator;
            public LighthousePanel Panel;
            /// <summary>
            /// Four doors, matching the four answer texts of the elevator popup.
            /// </summary>
            public RectTransform[] Doors = new RectTransform[4];
            public TextMeshProUGUI Title;
            /// <summary>
            /// Two question buttons, one per drag-and-drop question asked inside the lighthouse.
            /// </summary>
            public Button[] QuestionButtons = new Button[2];
            public DragDropContainer Question;
            public QuestionContainer Container;
            public Dragger Dragger;
        }

        static Button Glowing(string name, Transform parent)
        {
            // A button with an image and a particle system child, the parts the lighthouse panel
            // expects on its glowing buttons.
            var button = Ui<Button>(name, parent);
            button.gameObject.AddComponent<Image>();
            Ui<ParticleSystem>("Particles", button.transform);
            return button;
        }

        /// <summary>
        /// The elevator popup (tagged "Faro Pop Up") with its four doors, frontal doors, texts and the inside panel
        /// (two question buttons, craft and quit buttons, the lighthouse drag-and-drop question); one lighthouse
        /// (lit model and unlit entrance) under the LighthousesController, and the LighthouseManager.
        /// </summary>
        static Tower Lighthouses(UIManager ui)
        {
            var t = new Tower();
            var canvas = Ui<Canvas>("Canvas Faro", null);
            Ui<CanvasScaler>("Scaler", canvas.transform).GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 2000f);
            var popup = Ui<RectTransform>("Faro Pop Up", canvas.transform);
            // Built inactive so the elevator manager added below starts only after its many fields
            // are set.
            popup.gameObject.SetActive(false);
            popup.gameObject.tag = "Faro Pop Up";
            popup.gameObject.AddComponent<Image>();
            var doors = Ui<RectTransform>("Doors", popup);
            for (int i = 0; i < 4; i++)
            {
                t.Doors[i] = Ui<RectTransform>("Door " + i, doors);
                // Each door gets a right and a left half, each with an image panel, spelled as the
                // names given here.
                foreach (var side in new[] { "Rigth Door", "Left Door" })
                {
                    Ui<Image>("Panel", Ui<RectTransform>(side, t.Doors[i]));
                }
            }

            var frontal = Ui<RectTransform>("Frontal Doors", popup);
            var inside = Ui<RectTransform>("Inside Faro", popup);
            inside.gameObject.tag = "Inside Faro";
            // The lighthouse reuses the street drag-and-drop popup, moved inside the lighthouse
            // panel and marked as the lighthouse variant.
            var (question, container, dragger) = QuestionPopup();
            question.transform.SetParent(inside);
            LoginScene.Set(question, "isFaroDragAndDrop", true);
            (t.Question, t.Container, t.Dragger) = (question, container, dragger);
            t.QuestionButtons[0] = Glowing("Question A", inside);
            t.QuestionButtons[1] = Glowing("Question B", inside);
            // One linear ease curve is shared by every tween field here.
            var curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            t.Panel = Make<LighthousePanel>("Panel", inside, ("craftButton", Glowing("Craft", inside)), ("craftingPanel", Ui<RectTransform>("Crafting", inside).gameObject),
                ("questionButtons", t.QuestionButtons), ("qButtonEase", curve), ("quitLighthouseBtn", Ui<Button>("Quit", inside).gameObject),
                ("questionDragAndDrop", (RectTransform)question.transform), ("canvasCity", ui));
            t.Title = Ui<TextMeshProUGUI>("Title", popup);
            var answers = Enumerable.Range(0, 4).Select(i => Ui<TextMeshProUGUI>("Answer " + i, popup)).ToArray();
            var right = Ui<RectTransform>("Frontal Right", frontal);
            var left = Ui<RectTransform>("Frontal Left", frontal);
            t.Elevator = popup.gameObject.AddComponent<AscensorManager>();
            // Fields set by name on the elevator manager, including empty lists and a two-slot
            // questions array it fills itself.
            foreach (var (field, value) in new (string, object)[] { ("frontalRDoor", right), ("frontalLDoor", left), ("doors", doors), ("timeTweenDown", 0.2f),
                ("curveYmovement", curve), ("positionToMoveDoor", 100f), ("timeTweenDoor", 0.5f), ("curveToOpenDoor", curve), ("curveChangeColor", curve),
                ("frontalDoors", new[] { right, left }), ("txtTitle", t.Title), ("txtAnswers", answers), ("questions", new string[2]),
                ("txtLevel", Ui<TextMeshProUGUI>("Level", popup)), ("bloocker", Ui<RectTransform>("Blocker", popup)),
                ("listDoors", new System.Collections.Generic.List<RectTransform>()), ("initialPositions", new System.Collections.Generic.List<Vector2>()),
                ("panelInsideFaro", (RectTransform)t.Panel.transform), ("parentFeedBack", popup) })
            {
                LoginScene.Set(t.Elevator, field, value);
            }

            popup.gameObject.SetActive(true);

            var houses = new GameObject("Lighthouses");
            // Inactive so the controller added later sees both the lit model and the unlit
            // entrance when it starts.
            houses.SetActive(false);
            var house = Ui<RectTransform>("Lighthouse 0", houses.transform);
            // Lighthouse index 0; with usePrefabAsPopup it shows the popup object built above
            // rather than a copy.
            t.Lighthouse = Make<LighthousePopUpHandler>("Lit", house, ("index", 0), ("popupPrefab", popup.gameObject), ("usePrefabAsPopup", true));
            t.Off = Make<LighthouseOff>("Off", house);
            houses.AddComponent<LighthousesController>();
            houses.SetActive(true);
            Make<LighthouseManager>("Lighthouse Manager", null, ("lighthousesParent", houses.GetComponent<LighthousesController>()));
            // One frame for the controller and manager to start.
            StandIn.Frame();
            return t;
        }

        /// <summary>Drags the values onto the options in order (value i on option i), as in a street question.</summary>
        static void DragAll(QuestionContainer container, Dragger dragger)
        {
            var values = container.transform.parent.Find("Values");
            var options = container.transform.parent.Find("Options");
            for (int i = 0; i < 4; i++)
            {
                // Same layout as the street question: value i is at child i + 1 after the spacer.
                var value = values.GetChild(i + 1).GetComponent<SimpleDraggable>();
                var option = options.GetChild(i).GetComponent<AnswerOption>();
                value.OnGrab(dragger);
                value.OnDrop(option.transform, option, option.name);
            }
        }

        [Fact]
        public void LighthouseVisitSendsTheRankedDoorsThenBothQuestionsAndStoresTheLighthouseCompleted()
        {
            Play();
            // Loaded before the city is built.
            Craft.Inventory.GetInventory();
            var ui = CityTests.City();
            var counter = Hud();
            var t = Lighthouses(ui);
            // The lighthouse is switched on before its popup is shown.
            Object.FindObjectOfType<LighthouseManager>().ChangeFaroToOn();
            t.Lighthouse.ShowPopUp();
            // The title is waited on because the door question loads after the popup opens; the
            // extra second lets the opening animation finish.
            Assert.True(Until(() => t.Title.text == "¿Qué haces cuando un amigo necesita ayuda?"));
            StandIn.Run(1f);

            // Two door rounds, one per elevator question, with a second of frames after each pick
            // and after each round.
            foreach (var order in new[] { new[] { 2, 0, 3, 1 }, new[] { 0, 1, 2, 3 } })
            {
                foreach (int door in order)
                {
                    t.Elevator.SelectDoor(t.Doors[door].gameObject);
                    StandIn.Run(1f);
                }

                StandIn.Run(1f);
            }

            // After both rounds two answers are posted: question 39 as [3,1,4,2] and question 1 as
            // [4,3,2,1].
            Assert.True(Until(() => Me.Answers.Count == 2));
            Assert.Equal(new[] { "{\"id\":\"39\",\"answers\":[3,1,4,2]}", "{\"id\":\"1\",\"answers\":[4,3,2,1]}" },
                Me.Answers.Select(a => Newtonsoft.Json.JsonConvert.SerializeObject(Newtonsoft.Json.JsonConvert.DeserializeObject(a.Value))));

            for (int i = 0; i < 2; i++)
            {
                t.Panel.SelectQuestionButton(t.QuestionButtons[i]);
                // Each question button opens the drag-and-drop question with four options.
                Assert.Equal(4, t.Container.transform.parent.Find("Options").childCount);
                DragAll(t.Container, t.Dragger);
                t.Question.CloseQuestionContainer(true);
                // The completed-lighthouse entry appears only after the second question is closed,
                // not after the first.
                Assert.Equal(i == 1, GameData.Current._DataCompletedLighthouses.Length == 1);
                StandIn.Run(1f);
            }

            // Two door answers plus two drag-and-drop answers give "4/52", posted in the key order
            // 39, 1, 2, 28.
            Assert.True(Until(() => counter.countTxt.text == "4/52"));
            Assert.Equal(new[] { "39", "1", "2", "28" }, Me.Answers.Select(a => a.Key));
            Assert.True(GameData.Current._DataCompletedLighthouses[0].isCompleted);
            // The completed lighthouse must also reach the server's saved game.
            Assert.True(Until(() => Me.Game != null && Me.Game.Contains("\"data_lighthouses\":[{\"index\":0,\"isCompleted\":true}]")));
            Assert.Equal(Message("Lighthouse Answered"), BannerText());

            // One click on the quit button quits once (counted in place of the manager, whose HUD here has no light bars).
            int quits = 0;
            // Replaces the static quit handler with a counter, so a second call from one click
            // would show as 2.
            LighthousePanel.OnQuitingLighthouse = panel => quits++;
            t.Panel.transform.parent.Find("Quit").GetComponent<Button>().StandInClick();
            Assert.Equal(1, quits);
        }

        [Fact]
        public void WonFightsFillTheLightBarAFullBarLightsTheLighthousesAndLittleLightWarns()
        {
            Play();
            // Starts below a full bar, with the lighthouse tutorial flag set.
            GameData.Current._LightAmount = 0.75f;
            GameData.Current._FaroTutorial = true;
            var detector = new GameObject("Figure Detector");
            // Built inactive so its point list and line renderer are set before it starts.
            detector.SetActive(false);
            LoginScene.Set(detector.AddComponent<CatFigures.FigureDetector>(), "points", new System.Collections.Generic.List<Vector2>());
            LoginScene.Set(detector.GetComponent<CatFigures.FigureDetector>(), "lineRenderer", detector.AddComponent<LineRenderer>());
            detector.SetActive(true);
            var fight = new GameObject("Devourer Fight");
            fight.SetActive(false);
            var fighter = new GameObject("Fight Player");
            fighter.SetActive(false);
            // The fight manager gets its player before either object starts; the test later
            // invokes its win callback directly.
            fight.AddComponent<DevourerFight.DFGameManager>().Player = fighter.AddComponent<DevourerFight.Player>();
            fight.SetActive(true);
            var bars = new Image[2];
            // The city is built with a fill bar module holding two light bars, so light changes
            // show on the HUD.
            var ui = CityTests.City(canvas =>
            {
                bars[0] = Ui<Image>("Bar 1", canvas.transform);
                bars[1] = Ui<Image>("Bar 2", canvas.transform);
                LoginScene.Set(canvas.GetComponent<UIManager>(), "fillBarUiModule", CityTests.Module<FillBarUIModule>(("useFillBar", true), ("lightBars", bars),
                    ("managerCinematics", Object.FindObjectOfType<ManagerCinematics>())));
            });
            var t = Lighthouses(ui);
            // Three seconds let the city settle; at 0.75 light the lighthouse stays unlit and its
            // entrance shows.
            StandIn.Run(3f);
            Assert.False(t.Lighthouse.gameObject.activeSelf);
            Assert.True(t.Off.gameObject.activeSelf);
            var player = GameObject.FindGameObjectWithTag("Player").AddComponent<BoxCollider>();
            // Entering the unlit entrance with too little light shows the "Not Enough Light"
            // banner.
            StandIn.Send(t.Off.gameObject, "OnTriggerEnter", player);
            Assert.True(Until(() => BannerText() == Message("Not Enough Light")));

            // Invoking the fight manager's win callback stands for winning a fight.
            var won = Field<System.Action>(DevourerFight.DFGameManager.Instance, "onGameWon");
            won();
            StandIn.Run(3f);
            // One win adds 0.125: 0.75 becomes 0.875 on the bar, in the game data and in the saved
            // game, and the lighthouse stays unlit.
            Assert.Equal(0.875f, bars[0].fillAmount);
            Assert.Equal(0.875f, GameData.Current._LightAmount);
            Assert.True(Until(() => Me.Game != null && Me.Game.Contains("\"light_amount\":0.875")));
            Assert.False(t.Lighthouse.gameObject.activeSelf);

            won();
            // The second win fills the bar to 1 and lights the lighthouse, which takes longer, so
            // Until gets a longer limit.
            Assert.True(Until(() => t.Lighthouse.gameObject.activeSelf, 15f));
            Assert.False(t.Off.gameObject.activeSelf);
            Assert.Equal(1f, bars[0].fillAmount);
        }
    }
}
