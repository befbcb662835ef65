using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs N1–N3: TalleRa offline and online, Uno online.
    /// </summary>
    public class CardGameTests : GameTest
    {
        static RectTransform Ui(string name, Transform parent)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent);
            return rect;
        }

        static T Ui<T>(string name, Transform parent) where T : Component => Ui(name, parent).gameObject.AddComponent<T>();

        /// <summary>The TalleRa table: deck, four hands, field, panel and colour chooser on the manager's object.</summary>
        class TalleRaTable
        {
            public TalleRa.Manager Manager;
            public TalleRa.UIManager UI;
            public TalleRa.Hand[] Hands = new TalleRa.Hand[4];
            public RectTransform Deck, Field;
            public TalleRa.ChooseColorPanel Colors;
            public TMP_Text Result;
        }

        static TalleRaTable BuildTalleRa<TManager>(GameObject root = null) where TManager : TalleRa.Manager
        {
            var t = new TalleRaTable();
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            root = root ?? new GameObject("Manager", typeof(RectTransform));
            root.SetActive(false);
            root.transform.SetParent(canvas.transform);
            t.Deck = Ui("Deck", canvas.transform);
            t.Field = Ui("Field", canvas.transform);
            int n = 0;
            for (int copy = 0; copy < 2; copy++)
            {
                foreach (var color in new[] { TalleRa.Card.Color.blue, TalleRa.Card.Color.purple, TalleRa.Card.Color.red, TalleRa.Card.Color.yellow })
                {
                    for (int number = 0; number < 10; number++)
                    {
                        var card = Ui<TalleRa.NumericCard>("Card", t.Deck);
                        card.SetRect();
                        card.color = color;
                        card.number = (TalleRa.NumericCard.Number)number;
                        card.id = "c" + n++;
                    }

                    foreach (var special in new[] { TalleRa.SpecialCard.Special.plussTwo, TalleRa.SpecialCard.Special.changeSense, TalleRa.SpecialCard.Special.LostTurn })
                    {
                        var card = Ui<TalleRa.SpecialCard>("Special", t.Deck);
                        card.SetRect();
                        card.color = color;
                        card.special = special;
                        card.id = "c" + n++;
                    }
                }
            }

            for (int i = 0; i < 8; i++)
            {
                var card = Ui<TalleRa.SpecialCard>("Wild", t.Deck);
                card.SetRect();
                card.color = TalleRa.Card.Color.black;
                card.special = i % 2 == 0 ? TalleRa.SpecialCard.Special.changeColor : TalleRa.SpecialCard.Special.plussFour;
                card.id = "c" + n++;
                for (int c = 0; c < 4; c++)
                {
                    Ui("Colour " + c, card.transform).gameObject.SetActive(false);
                }
            }

            foreach (var card in t.Deck.GetComponentsInChildren<TalleRa.Card>(true))
            {
                card.gameObject.name = card.id;
            }

            var seats = new[] { "main", "right", "top", "left" };
            for (int i = 0; i < 4; i++)
            {
                var hand = Ui(seats[i] + " hand", root.transform);
                hand.sizeDelta = new Vector2(700f, 200f);
                t.Hands[i] = hand.gameObject.AddComponent<TalleRa.Hand>();
                LoginScene.Set(t.Hands[i], "getCardTime", 0.1f);
                LoginScene.Set(t.Hands[i], "distributionCurve", AnimationCurve.EaseInOut(0f, 0f, 200f, 100f));
            }

            t.Hands[0].gameObject.tag = "Main Player Hand";
            t.UI = root.AddComponent<TalleRa.UIManager>();
            foreach (var seat in seats)
            {
                LoginScene.Set(t.UI, seat + "PlayerImg", Ui<Image>(seat + " img", root.transform));
                LoginScene.Set(t.UI, seat + "PlayerNickname", Ui<TextMeshProUGUI>(seat + " nickname", root.transform));
                LoginScene.Set(t.UI, seat + "PlayerUno", Ui(seat + " uno", root.transform).gameObject);
                LoginScene.Set(t.UI, seat + "PlayerCardsTxt", Ui<TextMeshProUGUI>(seat + " cards", root.transform));
                if (seat != "main")
                {
                    LoginScene.Set(t.UI, seat + "PlayerAwait", Ui(seat + " await", root.transform).gameObject);
                }
            }

            t.UI.passBtn = Ui<Button>("Pass", root.transform);
            t.UI.passBtn.gameObject.SetActive(false);
            t.UI.passBtn.onClick.AddListener(t.UI.Pass);
            LoginScene.Set(t.UI, "offColor", Color.white);
            LoginScene.Set(t.UI, "onColor", Color.green);
            LoginScene.Set(t.UI, "field", Ui<Image>("Sense", root.transform));
            var resultPanel = Ui("Result", root.transform);
            resultPanel.gameObject.SetActive(false);
            t.Result = Ui<TextMeshProUGUI>("Text", resultPanel);
            LoginScene.Set(t.UI, "txt", t.Result);

            t.Colors = Ui<TalleRa.ChooseColorPanel>("Choose Color", root.transform);
            var buttons = Ui("Buttons", t.Colors.transform);
            for (int c = 0; c < 4; c++)
            {
                Ui<Button>("Colour " + c, buttons);
            }

            LoginScene.Set(t.Colors, "colorBtns", buttons);
            LoginScene.Set(t.Colors, "selector", Ui("Selector", t.Colors.transform));
            t.Colors.gameObject.SetActive(false);

            t.Manager = root.AddComponent<TManager>();
            LoginScene.Set(t.Manager, "deck", t.Deck);
            LoginScene.Set(t.Manager, "field", t.Field);
            LoginScene.Set(t.Manager, "mainPlayerHand", t.Hands[0]);
            LoginScene.Set(t.Manager, "rightPlayerHand", t.Hands[1]);
            LoginScene.Set(t.Manager, "topPlayerHand", t.Hands[2]);
            LoginScene.Set(t.Manager, "leftPlayerHand", t.Hands[3]);
            LoginScene.Set(t.Manager, "UIManager", t.UI);
            LoginScene.Set(t.Manager, "chooseColorPanel", t.Colors);
            root.SetActive(true);
            return t;
        }

        static TalleRa.Card Top(RectTransform field) => field.GetChild(field.childCount - 1).GetComponent<TalleRa.Card>();

        static bool Follows(TalleRa.Card card, TalleRa.Card top)
        {
            if (card is TalleRa.SpecialCard s && (s.special == TalleRa.SpecialCard.Special.changeColor || s.special == TalleRa.SpecialCard.Special.plussFour))
            {
                return true;
            }

            return card.color == top.color
                || (card is TalleRa.NumericCard a && top is TalleRa.NumericCard b && a.number == b.number)
                || (card is TalleRa.SpecialCard c && top is TalleRa.SpecialCard d && c.special == d.special);
        }

        /// <summary>One move of the main player, as the drag and the buttons would make it.</summary>
        static void PlayMain(TalleRaTable t, TalleRa.Card card)
        {
            int index = t.Hands[0].RemoveCard(card, true, 0.1f);
            card.Play(t.Hands[0], index, card.id);
        }

        [Fact]
        public void TalleRaOfflineDealsPlaysByTheRulesAndEndsAtTheFirstEmptyHand()
        {
            var t = BuildTalleRa<TalleRa.OfflineManager>();
            Assert.True(Until(() => t.Manager._GameState == TalleRa.Manager.GameState.unfinished, 10f));
            Assert.All(t.Hands, h => Assert.Equal(7, h.Count));
            Assert.Equal(1, t.Field.childCount);
            Assert.IsType<TalleRa.NumericCard>(Top(t.Field));
            Assert.Equal("7", ((TMP_Text)typeof(TalleRa.UIManager).GetField("leftPlayerCardsTxt", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(t.UI)).text);

            bool rejectionSeen = false, passSeen = false;
            int plays = 0;
            var top = Top(t.Field);
            for (int frame = 0; frame < 60 * 1200 && (int)t.Manager._GameState <= 1; frame++)
            {
                StandIn.Frame();
                if (Top(t.Field) != top && !Top(t.Field).transform.IsChildOf(t.Hands[0].transform))
                {
                    Assert.True(Follows(Top(t.Field), top), "a card that does not follow the top card was played");
                    top = Top(t.Field);
                    plays++;
                }

                if (t.Colors.gameObject.activeSelf)
                {
                    t.Colors.Confirm();
                    Assert.NotEqual(TalleRa.Card.Color.black, Top(t.Field).color);
                    continue;
                }

                if (t.Manager._Turn != TalleRa.Manager.Turn.mainPlayer || t.Manager._GameState != TalleRa.Manager.GameState.unfinished)
                {
                    continue;
                }

                if (t.UI.passBtn.gameObject.activeSelf)
                {
                    int before = t.Hands[0].Count;
                    t.UI.passBtn.StandInClick();
                    Assert.True(Until(() => t.Hands[0].Count == before + 1, 5f));
                    passSeen = true;
                    continue;
                }

                var playable = t.Hands[0].GetPlayableCards();
                if (playable.Count == 0)
                {
                    continue;
                }

                var wrong = Enumerable.Range(0, t.Hands[0].Count).Select(t.Hands[0].GetCardAt).FirstOrDefault(c => c is TalleRa.NumericCard && !playable.Contains(c));
                if (!rejectionSeen && wrong != null)
                {
                    int count = t.Hands[0].Count;
                    PlayMain(t, wrong);
                    Assert.Equal(count, t.Hands[0].Count);
                    Assert.Same(top, Top(t.Field));
                    Assert.Equal(TalleRa.Manager.Turn.mainPlayer, t.Manager._Turn);
                    rejectionSeen = true;
                }

                var card = playable[0];
                Assert.True(Follows(card, top));
                PlayMain(t, card);
                Assert.Same(card, Top(t.Field));
                top = card;
                plays++;
            }

            Assert.True((int)t.Manager._GameState > 1, "no hand was emptied");
            var winner = t.Hands.Single(h => h.Count == 0);
            Assert.True(t.Result.transform.parent.gameObject.activeSelf);
            Assert.Equal(winner == t.Hands[0] ? "Ganaste" : "Perdiste", t.Result.text);
            Assert.Equal(winner == t.Hands[0] ? TalleRa.Manager.GameState.won : TalleRa.Manager.GameState.losed, t.Manager._GameState);
            Assert.True(plays > 4);
            Assert.True(rejectionSeen || passSeen);
        }

        [Fact]
        public void TalleRaOnlineRoomOfFourHandsOutNicknamesDealsInStepAndAppliesRemoteMoves()
        {
            var lobbyCanvas = new GameObject("Lobby", typeof(RectTransform), typeof(Canvas));
            lobbyCanvas.SetActive(false);
            var lobby = lobbyCanvas.AddComponent<TalleRa.Net.UIManager>();
            LoginScene.Set(lobby, "canvas", lobbyCanvas.GetComponent<Canvas>());
            LoginScene.Set(lobby, "roomsDd", Ui<TMP_Dropdown>("Rooms", lobbyCanvas.transform));
            LoginScene.Set(lobby, "joinBtn", Ui<Button>("Join", lobbyCanvas.transform));
            var create = Ui<Button>("Create", lobbyCanvas.transform);
            create.onClick.AddListener(lobby.CreateRoom);
            LoginScene.Set(lobby, "createBtn", create);
            var roomName = Ui<TMP_InputField>("Room Name", lobbyCanvas.transform);
            LoginScene.Set(lobby, "roomName", roomName);
            LoginScene.Set(lobby, "backBtn", Ui<Button>("Back", lobbyCanvas.transform));
            var connected = Ui<Image>("Connected", lobbyCanvas.transform);
            lobbyCanvas.AddComponent<TalleRa.Net.Connector>().isConnected = connected;
            lobbyCanvas.SetActive(true);
            new GameObject("View", typeof(Photon.Pun.PhotonView), typeof(TalleRa.Net.View));
            var t = BuildTalleRa<TalleRa.OnlineManager>();

            Assert.True(Until(() => connected.color == Color.green && create.interactable, 5f), "the lobby was not reached");
            roomName.text = "Mesa";
            create.StandInClick();
            Assert.True(Until(() => Photon.Pun.PhotonNetwork.CurrentRoom != null, 5f), "no room was created");
            var remote = new[] { "Beto", "Caro", "Dani" }.Select(n => Photon.Pun.StandInCloud.AddRemotePlayer(n)).ToArray();
            Assert.True(Until(() => t.UI._RightPlayerNickname.text == "Beto", 5f), "the nicknames were not handed out");
            Assert.False(lobbyCanvas.activeSelf);
            Assert.Equal(TalleRa.Net.Connector.nickname, t.UI._MainPlayerNickName.text);
            Assert.Equal("Caro", t.UI._TopPlayerNickname.text);
            Assert.Equal("Dani", t.UI._LeftPlayerNickname.text);
            Assert.Contains(Photon.Pun.StandInCloud.SentEvents, e => e.Code == 1 && ((object[])e.Content).Distinct().Count() == 112);

            void AllSend(byte code) { foreach (var p in remote) Photon.Pun.StandInCloud.SendEventFrom(p, code, new object[0]); }
            AllSend(2);
            Assert.True(Until(() => t.Hands.All(h => h.Count == 7), 20f), "the cards were not dealt");
            Assert.Equal(0, t.Field.childCount);
            AllSend(4);
            Assert.True(Until(() => t.Field.childCount == 1, 5f), "no first card");
            Assert.IsType<TalleRa.NumericCard>(Top(t.Field));
            Assert.Contains(Photon.Pun.StandInCloud.SentEvents, e => e.Code == 7);
            AllSend(8);
            Assert.True(Until(() => t.Manager._GameState == TalleRa.Manager.GameState.unfinished, 5f));
            Assert.Contains(Photon.Pun.StandInCloud.SentEvents, e => e.Code == 9);

            var played = t.Hands[1].GetCardAt(0);
            Photon.Pun.StandInCloud.SendEventFrom(remote[0], 10, new object[] { "Beto", "0", played.id });
            Assert.True(Until(() => Top(t.Field) == played, 5f), "the remote play was not applied");
            Assert.Equal(6, t.Hands[1].Count);
            Photon.Pun.StandInCloud.SendEventFrom(remote[1], 11, new object[] { "Caro" });
            Assert.True(Until(() => t.Hands[2].Count == 8, 5f), "the remote pass was not applied");
        }
    }
}
