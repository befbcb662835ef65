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
        GameServer.Account Me => Server.FindAccount("player@example.com");

        /// <summary>Signs in, enters the city scene and loads the saved game, as the city finds it.</summary>
        void Play()
        {
            SignIn();
            SceneManager.LoadScene("Ulumina 1");
            StandIn.Frame();
            bool loaded = false;
            GameData.Load(() => loaded = true);
            Assert.True(Until(() => loaded));
        }

        /// <summary>Builds an inactive object with the component, sets its fields, then activates it.</summary>
        static T Make<T>(string name, Transform parent = null, params (string, object)[] fields) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            if (parent != null)
            {
                go.transform.SetParent(parent);
            }

            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                LoginScene.Set(component, field, value);
            }

            go.SetActive(true);
            return component;
        }

        static T Ui<T>(string name, Transform parent) where T : Component => Make<T>(name, parent);

        /// <summary>The city HUD parts a question pays into: focus dimmer, reward popup and the n/52 counter.</summary>
        static QuestionCounter Hud(string count = "0/52")
        {
            var canvas = Make<Canvas>("Canvas City");
            Make<FocusObjectUI>("Focus", canvas.transform, ("focusPanel", Ui<Image>("Dimmer", canvas.transform)));
            Make<QuestionRewardPopup>("Reward", canvas.transform, ("coinAmount", 50),
                ("quantityText", Ui<TextMeshProUGUI>("Quantity", canvas.transform)), ("btnImage", Ui<Image>("Button", canvas.transform)));
            var text = Ui<TextMeshProUGUI>("Count", canvas.transform);
            text.text = count;
            return Make<QuestionCounter>("Counter", canvas.transform, ("countTxt", text), ("imag", Ui<Image>("Bar", canvas.transform)));
        }

        /// <summary>A drag-and-drop question popup (the street prefab): options to drop on, values to drag.</summary>
        static (DragDropContainer popup, QuestionContainer container, Dragger dragger) QuestionPopup(bool buttons = false)
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var option = new GameObject("Option", typeof(RectTransform));
            option.transform.SetParent(prefabs.transform);
            option.AddComponent<AnswerOption>();
            option.AddComponent<Button>();
            if (buttons)
            {
                option.AddComponent<AnswerButton>();
            }

            new GameObject("answerOptionTxt", typeof(RectTransform)).transform.SetParent(option.transform);
            option.transform.GetChild(0).gameObject.AddComponent<TextMeshProUGUI>();
            var value = new GameObject("Value", typeof(RectTransform));
            value.transform.SetParent(prefabs.transform);
            var draggable = value.AddComponent<SimpleDraggable>();
            foreach (var state in new[] { "grabState", "droppedStatePositive", "droppedStateNegative", "dragState" })
            {
                LoginScene.Set(draggable, state, new TransformState());
            }

            value.AddComponent<AnswerValue>();
            new GameObject("ValueText", typeof(RectTransform)).transform.SetParent(value.transform);
            value.transform.GetChild(0).gameObject.AddComponent<TextMeshProUGUI>();

            var root = new GameObject("Question Popup", typeof(RectTransform), typeof(Canvas));
            root.SetActive(false);
            var options = Ui<GridLayoutGroup>("Options", root.transform).transform as RectTransform;
            var values = Ui<RectTransform>("Values", root.transform);
            Ui<RectTransform>("Layout Spacer", values);
            var dragger = Make<Dragger>("Dragger", root.transform, ("touchableArea", root.transform as RectTransform));
            var container = Make<QuestionContainer>("Container", root.transform, ("questionTxt", Ui<TextMeshProUGUI>("Question", root.transform)),
                ("answerOptionPrefab", option), ("answerOptionsContainer", options), ("answerValuePrefab", buttons ? null : value),
                ("answerValuesContainer", values), ("sendBtn", Ui<RectTransform>("Send", root.transform).gameObject), ("dragger", dragger));
            var popup = root.AddComponent<DragDropContainer>();
            root.SetActive(true);
            return (popup, container, dragger);
        }

        static QuestionPopupHandler StreetQuestion(string id, string path) =>
            Make<QuestionPopupHandler>("Question " + id, null, ("questionPath", path), ("questionParams", new string[0]));

        [Fact]
        public void DraggedAnswerIsPostedCountedStoredAndPaid()
        {
            Play();
            var counter = Hud();
            int coins = Me.Coins;
            var handler = StreetQuestion("q1", "1");
            handler.GetComponent<GameObjectIndexer>().id = "q1";
            var (popup, container, dragger) = QuestionPopup();
            handler.InitCallback(popup.gameObject);
            StandIn.Frame();

            var values = container.transform.parent.Find("Values");
            var options = container.transform.parent.Find("Options");
            Assert.Equal(4, options.childCount);
            for (int i = 0; i < 4; i++)
            {
                var value = values.GetChild(i + 1).GetComponent<SimpleDraggable>();
                var option = options.GetChild(i).GetComponent<AnswerOption>();
                value.OnGrab(dragger);
                value.OnDrop(option.transform, option, option.name);
            }

            popup.Send();
            Assert.True(Until(() => !handler.gameObject.activeSelf));
            Assert.Equal("{\"id\":\"1\",\"answers\":[4,3,2,1]}", Me.Answers.Single().Value);
            Assert.Equal(1, GameData.Current._AnsweredQuestions);
            Assert.False(GameData.Current._UnansweredQuestions["q1"]);
            Assert.Equal("1/52", counter.countTxt.text);
            Assert.True(QuestionRewardPopup._IsOpen);
            Assert.True(Until(() => Me.Coins == coins + 50));
        }

        [Fact]
        public void PickedButtonIsPostedAsItsPosition()
        {
            Play();
            var counter = Hud("3/52");
            var handler = StreetQuestion("q2", "1");
            handler.GetComponent<GameObjectIndexer>().id = "q2";
            var (popup, container, _) = QuestionPopup(buttons: true);
            handler.InitCallback(popup.gameObject);
            var options = container.transform.parent.Find("Options");
            options.GetChild(2).GetComponent<AnswerButton>().OnClick();
            Assert.False(options.GetChild(2).GetComponent<Button>().interactable);

            popup.Send();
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
                Me.Answers.Add(new System.Collections.Generic.KeyValuePair<string, string>(i.ToString(), "{\"id\":\"" + i + "\",\"answers\":[1]}"));
            }

            var panel = Ui<RectTransform>("Final Panel Content", null);
            panel.gameObject.SetActive(false);
            Make<FinalPanel>("Final Panel", null, ("panel", panel));
            var counter = Hud("");
            Assert.True(Until(() => counter.countTxt.text == "51/52"));
            counter.Add();
            Assert.Equal("52/52", counter.countTxt.text);
            Assert.True(panel.gameObject.activeSelf);
            counter.Add();
            Assert.Equal("52/52", counter.countTxt.text);

            GameData.Current._UnansweredQuestions["answered"] = false;
            var answered = Make<GameObjectIndexer>("Answered", null, ("id", "answered"), ("category", LoadableObjectCategory.Question));
            var open = Make<GameObjectIndexer>("Open", null, ("id", "open"), ("category", LoadableObjectCategory.Question));
            Make<QuestionLoader>("Question Loader", null, ("targetCategory", LoadableObjectCategory.Question), ("initializeOnAwake", true));
            Assert.False(answered.gameObject.activeSelf);
            Assert.True(open.gameObject.activeSelf);
        }

        [Fact]
        public void GenderQuestionPicksTextFromGenderAndSendsMaleThenFemaleAnswers()
        {
            SignIn();
            bool loaded = false;
            GameData.Load(() => loaded = true);
            Assert.True(Until(() => loaded));
            var counter = Hud();
            var question = Make<Question51>("Question 51");
            question.gameObject.AddComponent<GameObjectIndexer>().id = "q51";
            Assert.True(Until(() => question.question != ""));
            Assert.StartsWith("Cuando era niño", question.question);

            var root = Ui<RectTransform>("Question 51 Popup", null);
            root.gameObject.SetActive(false);
            var yes = Ui<Toggle>("Yes", root);
            var text = Ui<TextMeshProUGUI>("Question", root);
            var send = Ui<RectTransform>("Send", root);
            LoginScene.Set(root.gameObject.AddComponent<QuestionHMManager>(), "txtQuestion", text);
            var manager = root.GetComponent<QuestionHMManager>();
            LoginScene.Set(manager, "yes", yes);
            LoginScene.Set(manager, "no", Ui<Toggle>("No", root));
            LoginScene.Set(manager, "sendBtn", send.gameObject);
            root.gameObject.SetActive(true);
            StandIn.Frame();
            Assert.Equal(question.question, text.text);
            yes.isOn = true;
            StandIn.Run(0.5f);
            Assert.Equal(Vector3.one, send.localScale);

            manager.Send();
            Assert.True(Until(() => counter.countTxt.text == "2/52"));
            Assert.Equal(new[] { "{\"id\":\"Qmale\",\"answers\":[1]}", "{\"id\":\"Qfemale\",\"answers\":[3]}" }, Me.Answers.Select(a => a.Value));
            Assert.False(question.gameObject.activeSelf);
            Assert.False(GameData.Current._UnansweredQuestions["q51"]);
            Assert.True(QuestionRewardPopup._IsOpen);
        }
    }
}
