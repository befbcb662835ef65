/*
 * Builds each card-game scene in code (canvas, a full deck of card components, four hands, UI and
 * lobby fields) and then drives it frame by frame through StandIn, clicking buttons, playing cards
 * and injecting remote players and events through Photon.Pun.StandInCloud. The builders keep their
 * roots inactive while wiring and activate them last, so the components' activation callbacks run
 * only after every field is assigned. Follows, UnoFollows and the local Next are separate copies
 * of the rules that the tests check the games' moves against. The online tests also read
 * StandInCloud.SentEvents to see what this client broadcast and when.
 */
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
        /// <summary>
        /// Every helper object in both scenes comes from here: a named object with a RectTransform,
        /// parented under the given transform so it sits inside the scene's canvas.
        /// </summary>
        static RectTransform Ui(string name, Transform parent)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent);
            return rect;
        }

        /// <summary>
        /// Same as Ui, then adds the component T to the new object and returns that component
        /// rather than the RectTransform.
        /// </summary>
        static T Ui<T>(string name, Transform parent) where T : Component => Ui(name, parent).gameObject.AddComponent<T>();

        /// <summary>The TalleRa table: deck, four hands, field, panel and colour chooser on the manager's object.</summary>
        class TalleRaTable
        {
            /// <summary>
            /// Handles the tests keep so they can read state and drive input without searching the
            /// hierarchy; Hands is indexed main, right, top, left, the same order as the seats in
            /// BuildTalleRa.
            /// </summary>
            public TalleRa.Manager Manager;
            public TalleRa.UIManager UI;
            public TalleRa.Hand[] Hands = new TalleRa.Hand[4];
            public RectTransform Deck, Field;
            public TalleRa.ChooseColorPanel Colors;
            public TMP_Text Result;
        }

        /// <summary>
        /// Builds the TalleRa table with TManager as the manager type, so the offline and online
        /// tests share one layout; a caller may pass its own root object, otherwise one named
        /// Manager is created.
        /// </summary>
        static TalleRaTable BuildTalleRa<TManager>(GameObject root = null) where TManager : TalleRa.Manager
        {
            var t = new TalleRaTable();
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            root = root ?? new GameObject("Manager", typeof(RectTransform));
            // Deactivating the root first means the UI, hands, colour chooser and manager added
            // below stay inactive until root.SetActive(true) at the end, when every field they
            // need has been set.
            root.SetActive(false);
            root.transform.SetParent(canvas.transform);
            t.Deck = Ui("Deck", canvas.transform);
            t.Field = Ui("Field", canvas.transform);
            int n = 0;
            // Each copy adds, per colour, ten numbered cards and three specials: 2 × 4 × 13 = 104
            // cards, and the eight wilds below bring the deck to 112, with ids c0 to c111 in
            // creation order.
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
                        // The running counter n keeps every id unique across both copies and the
                        // wilds.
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

            // Eight black wilds that alternate by index: even i gives changeColor and odd i gives
            // plussFour, so there are four of each.
            for (int i = 0; i < 8; i++)
            {
                var card = Ui<TalleRa.SpecialCard>("Wild", t.Deck);
                card.SetRect();
                card.color = TalleRa.Card.Color.black;
                card.special = i % 2 == 0 ? TalleRa.SpecialCard.Special.changeColor : TalleRa.SpecialCard.Special.plussFour;
                card.id = "c" + n++;
                for (int c = 0; c < 4; c++)
                {
                    // Each wild gets four inactive children, one per colour; nothing in this
                    // builder turns them on.
                    Ui("Colour " + c, card.transform).gameObject.SetActive(false);
                }
            }

            // Passing true includes inactive cards, so every card object ends up named after its
            // id; objects can then be matched to the ids that moves carry.
            foreach (var card in t.Deck.GetComponentsInChildren<TalleRa.Card>(true))
            {
                card.gameObject.name = card.id;
            }

            // The seat names build both the hand object names and the member names wired into the
            // UI manager and the manager (mainPlayerHand, rightPlayerHand and so on).
            var seats = new[] { "main", "right", "top", "left" };
            for (int i = 0; i < 4; i++)
            {
                var hand = Ui(seats[i] + " hand", root.transform);
                hand.sizeDelta = new Vector2(700f, 200f);
                t.Hands[i] = hand.gameObject.AddComponent<TalleRa.Hand>();
                // Gives each hand its getCardTime and a distributionCurve that rises from 0 at 0
                // to 100 at 200.
                LoginScene.Set(t.Hands[i], "getCardTime", 0.1f);
                LoginScene.Set(t.Hands[i], "distributionCurve", AnimationCurve.EaseInOut(0f, 0f, 200f, 100f));
            }

            // Only hand 0 carries this tag, which marks it as the main player's hand.
            t.Hands[0].gameObject.tag = "Main Player Hand";
            t.UI = root.AddComponent<TalleRa.UIManager>();
            foreach (var seat in seats)
            {
                // Each seat gets an image, a nickname text, an object and a card-count text; the
                // main seat is the only one without an Await object.
                LoginScene.Set(t.UI, seat + "PlayerImg", Ui<Image>(seat + " img", root.transform));
                LoginScene.Set(t.UI, seat + "PlayerNickname", Ui<TextMeshProUGUI>(seat + " nickname", root.transform));
                LoginScene.Set(t.UI, seat + "PlayerUno", Ui(seat + " uno", root.transform).gameObject);
                LoginScene.Set(t.UI, seat + "PlayerCardsTxt", Ui<TextMeshProUGUI>(seat + " cards", root.transform));
                if (seat != "main")
                {
                    LoginScene.Set(t.UI, seat + "PlayerAwait", Ui(seat + " await", root.transform).gameObject);
                }
            }

            // The pass button starts hidden and calls UIManager.Pass when clicked; the offline
            // test treats its visibility as the main player's cue to pass.
            t.UI.passBtn = Ui<Button>("Pass", root.transform);
            t.UI.passBtn.gameObject.SetActive(false);
            t.UI.passBtn.onClick.AddListener(t.UI.Pass);
            LoginScene.Set(t.UI, "offColor", Color.white);
            LoginScene.Set(t.UI, "onColor", Color.green);
            LoginScene.Set(t.UI, "field", Ui<Image>("Sense", root.transform));
            // The result panel starts inactive; its text child is kept in t.Result, and the
            // offline test reaches the panel through t.Result.transform.parent.
            var resultPanel = Ui("Result", root.transform);
            resultPanel.gameObject.SetActive(false);
            t.Result = Ui<TextMeshProUGUI>("Text", resultPanel);
            LoginScene.Set(t.UI, "txt", t.Result);

            // The colour chooser holds four buttons under one Buttons object plus a selector, and
            // stays hidden until the game opens it.
            t.Colors = Ui<TalleRa.ChooseColorPanel>("Choose Color", root.transform);
            var buttons = Ui("Buttons", t.Colors.transform);
            for (int c = 0; c < 4; c++)
            {
                Ui<Button>("Colour " + c, buttons);
            }

            LoginScene.Set(t.Colors, "colorBtns", buttons);
            LoginScene.Set(t.Colors, "selector", Ui("Selector", t.Colors.transform));
            t.Colors.gameObject.SetActive(false);

            // The manager is added last, after the deck, field, hands, UI manager and colour
            // chooser it is wired to all exist.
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

        /// <summary>
        /// The most recently placed card is the field's last child; this helper expects the field
        /// to hold at least one card.
        /// </summary>
        static TalleRa.Card Top(RectTransform field) => field.GetChild(field.childCount - 1).GetComponent<TalleRa.Card>();

        /// <summary>
        /// A changeColor or plussFour card follows anything; otherwise the card needs the top's
        /// colour, the same number when both are numeric, or the same special when both are
        /// special. Example: a red 5 follows a blue 5 by number, but a red plussTwo does not follow
        /// a blue 5.
        /// </summary>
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
            // RemoveCard returns the card's former index, and Card.Play receives the hand, that
            // index and the card id; after a rejected play the test expects the hand count
            // unchanged, so the card has to come back to the hand.
            int index = t.Hands[0].RemoveCard(card, true, 0.1f);
            card.Play(t.Hands[0], index, card.id);
        }

        [Fact]
        public void TalleRaOfflineDealsPlaysByTheRulesAndEndsAtTheFirstEmptyHand()
        {
            // Dealing has to finish (state unfinished) before the checks: seven cards per hand,
            // one numeric card on the field, and the left seat's count text reading 7.
            var t = BuildTalleRa<TalleRa.OfflineManager>();
            Assert.True(Until(() => t.Manager._GameState == TalleRa.Manager.GameState.unfinished, 10f));
            Assert.All(t.Hands, h => Assert.Equal(7, h.Count));
            Assert.Equal(1, t.Field.childCount);
            Assert.IsType<TalleRa.NumericCard>(Top(t.Field));
            Assert.Equal("7", Field<TMP_Text>(t.UI, "leftPlayerCardsTxt").text);

            bool rejectionSeen = false, passSeen = false;
            int plays = 0;
            var top = Top(t.Field);
            // At most 60 × 1200 frames, which is twenty minutes at the default 1/60 s per frame;
            // the loop stops once the state's value exceeds 1, the same condition the end of the
            // test asserts as a finished game.
            for (int frame = 0; frame < 60 * 1200 && (int)t.Manager._GameState <= 1; frame++)
            {
                StandIn.Frame();
                // A new top card that the test did not play itself (the main player's plays update
                // top below) counts as another seat's play and must follow the previous top.
                if (Top(t.Field) != top && !Top(t.Field).transform.IsChildOf(t.Hands[0].transform))
                {
                    Assert.True(Follows(Top(t.Field), top), "a card that does not follow the top card was played");
                    top = Top(t.Field);
                    plays++;
                }

                // Whenever the colour chooser is open it is confirmed with its current choice,
                // after which the top card must no longer be black.
                if (t.Colors.gameObject.activeSelf)
                {
                    t.Colors.Confirm();
                    Assert.NotEqual(TalleRa.Card.Color.black, Top(t.Field).color);
                    continue;
                }

                // Below this point the test acts only on the main player's turn in a running game.
                if (t.Manager._Turn != TalleRa.Manager.Turn.mainPlayer || t.Manager._GameState != TalleRa.Manager.GameState.unfinished)
                {
                    continue;
                }

                // A visible pass button means the main player must pass; clicking it must add
                // exactly one card to the hand within five seconds.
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

                // Looks for a numeric card that is not playable and tries it once per game: the
                // hand count, the top card and the turn must all stay as they were.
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

                // Plays the first playable card; it must follow the current top and become the
                // field's top card at once.
                var card = playable[0];
                Assert.True(Follows(card, top));
                PlayMain(t, card);
                Assert.Same(card, Top(t.Field));
                top = card;
                plays++;
            }

            // Exactly one hand may be empty at the end; the result panel must be shown, and its
            // text and the final state depend on whether that hand is the main player's.
            Assert.True((int)t.Manager._GameState > 1, "no hand was emptied");
            var winner = t.Hands.Single(h => h.Count == 0);
            Assert.True(t.Result.transform.parent.gameObject.activeSelf);
            Assert.Equal(winner == t.Hands[0] ? "Ganaste" : "Perdiste", t.Result.text);
            Assert.Equal(winner == t.Hands[0] ? TalleRa.Manager.GameState.won : TalleRa.Manager.GameState.losed, t.Manager._GameState);
            Assert.True(plays > 4);
            // At least one of the two main-player paths (a rejected card or a pass) must have been
            // taken during the game.
            Assert.True(rejectionSeen || passSeen);
        }

        [Fact]
        public void TalleRaOfflineDrawPastTheLastDeckCardRecyclesThePlayedCardsAndKeepsTheTopCard()
        {
            var t = BuildTalleRa<TalleRa.OfflineManager>();
            // Waits up to thirty seconds for the main player's turn in a running game, so the draw
            // below happens inside normal play.
            Assert.True(Until(() => t.Manager._GameState == TalleRa.Manager.GameState.unfinished && t.Manager._Turn == TalleRa.Manager.Turn.mainPlayer, 30f));
            var top = Top(t.Field);
            // Moves every deck card but one into the field, each as first sibling so the current
            // top stays the field's last child; the deck is left with one card.
            while (t.Deck.childCount > 1)
            {
                var played = t.Deck.GetChild(0);
                played.SetParent(t.Field);
                played.SetAsFirstSibling();
            }

            // A two-card draw now takes the last deck card and then has to refill the deck from
            // the field.
            int before = t.Hands[0].Count;
            bool dealt = false;
            ((TalleRa.OfflineManager)t.Manager).DealToMainPlayerHand(2, true, () => dealt = true);
            Assert.True(Until(() => dealt, 10f), "the two-card draw did not finish");
            // The hand gains both cards, the field is back to its single card, and that card is
            // still the same top object, so the refill took every field card except the top.
            Assert.Equal(before + 2, t.Hands[0].Count);
            Assert.Equal(1, t.Field.childCount);
            Assert.Same(top, Top(t.Field));
        }

        [Fact]
        public void TalleRaOnlineRoomOfFourHandsOutNicknamesDealsInStepAndAppliesRemoteMoves()
        {
            // The lobby canvas stays inactive while its UIManager fields and the Connector are
            // wired, and is activated before the table is built.
            var lobbyCanvas = new GameObject("Lobby", typeof(RectTransform), typeof(Canvas));
            lobbyCanvas.SetActive(false);
            var lobby = lobbyCanvas.AddComponent<TalleRa.Net.UIManager>();
            LoginScene.Set(lobby, "canvas", lobbyCanvas.GetComponent<Canvas>());
            LoginScene.Set(lobby, "roomsDd", Ui<TMP_Dropdown>("Rooms", lobbyCanvas.transform));
            LoginScene.Set(lobby, "joinBtn", Ui<Button>("Join", lobbyCanvas.transform));
            var create = Ui<Button>("Create", lobbyCanvas.transform);
            // Clicking Create calls the lobby's CreateRoom, which reads the room name typed below.
            create.onClick.AddListener(lobby.CreateRoom);
            LoginScene.Set(lobby, "createBtn", create);
            var roomName = Ui<TMP_InputField>("Room Name", lobbyCanvas.transform);
            LoginScene.Set(lobby, "roomName", roomName);
            LoginScene.Set(lobby, "backBtn", Ui<Button>("Back", lobbyCanvas.transform));
            var connected = Ui<Image>("Connected", lobbyCanvas.transform);
            lobbyCanvas.AddComponent<TalleRa.Net.Connector>().isConnected = connected;
            lobbyCanvas.SetActive(true);
            // A separate object carries both the PhotonView and TalleRa.Net.View used by the
            // online manager.
            new GameObject("View", typeof(Photon.Pun.PhotonView), typeof(TalleRa.Net.View));
            var t = BuildTalleRa<TalleRa.OnlineManager>();

            // The connection image turning green and Create becoming clickable together mark that
            // the lobby has been reached.
            Assert.True(Until(() => connected.color == Color.green && create.interactable, 5f), "the lobby was not reached");
            roomName.text = "Mesa";
            create.StandInClick();
            Assert.True(Until(() => Photon.Pun.PhotonNetwork.CurrentRoom != null, 5f), "no room was created");
            // Three remote players join the created room; their nicknames are expected on the
            // right, top and left seats in join order.
            var remote = new[] { "Beto", "Caro", "Dani" }.Select(n => Photon.Pun.StandInCloud.AddRemotePlayer(n)).ToArray();
            Assert.True(Until(() => t.UI._RightPlayerNickname.text == "Beto", 5f), "the nicknames were not handed out");
            Assert.False(lobbyCanvas.activeSelf);
            Assert.Equal(TalleRa.Net.Connector.nickname, t.UI._MainPlayerNickName.text);
            Assert.Equal("Caro", t.UI._TopPlayerNickname.text);
            Assert.Equal("Dani", t.UI._LeftPlayerNickname.text);
            // This client must have sent an event with code 1 whose content holds 112 distinct
            // entries, as many as the unique card ids built for the deck.
            Assert.Contains(Photon.Pun.StandInCloud.SentEvents, e => e.Code == 1 && ((object[])e.Content).Distinct().Count() == 112);

            // Makes each remote player send the same event code with empty content.
            void AllSend(byte code) { foreach (var p in remote) Photon.Pun.StandInCloud.SendEventFrom(p, code, new object[0]); }
            // After code 2 from all three remotes every hand holds seven cards and the field is
            // still empty; after code 4 the first card appears and this client sends code 7; after
            // code 8 the game runs and code 9 has been sent.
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

            // A remote play carries the player name, a seat string and the card id; the right
            // hand's first card must land on the field, leaving that hand with six.
            var played = t.Hands[1].GetCardAt(0);
            Photon.Pun.StandInCloud.SendEventFrom(remote[0], 10, new object[] { "Beto", "0", played.id });
            Assert.True(Until(() => Top(t.Field) == played, 5f), "the remote play was not applied");
            Assert.Equal(6, t.Hands[1].Count);
            // Code 11 from Caro must make the top seat's hand grow from seven to eight cards.
            Photon.Pun.StandInCloud.SendEventFrom(remote[1], 11, new object[] { "Caro" });
            Assert.True(Until(() => t.Hands[2].Count == 8, 5f), "the remote pass was not applied");
        }
        /// <summary>One Uno card, inactive in the deck: colour overlays (wilds) and the mask image as last child.</summary>
        static T UnoCard<T>(RectTransform deck, string id, Uno.Card.Color color, int overlays) where T : Uno.Card
        {
            // The card object is created inactive and named after its id, so the deck's child
            // names equal the card ids, which the Uno test relies on when it compares them to an
            // event's content.
            var go = new GameObject(id, typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(deck);
            for (int c = 0; c < overlays; c++)
            {
                Ui("Colour " + c, go.transform).gameObject.SetActive(false);
            }

            // The Mask image is added after the colour overlays, so it is always the card's last
            // child.
            Ui<Image>("Mask", go.transform).gameObject.SetActive(false);
            var card = go.AddComponent<T>();
            // SetRect is looked up by name on T and called with no arguments.
            typeof(T).GetMethod("SetRect").Invoke(card, null);
            card.id = id;
            card.color = color;
            return card;
        }

        /// <summary>The Uno scene: lobby with connection, manager with view, four seats, deck, field, panels.</summary>
        static (Uno.Lobby Lobby, Uno.Manager Manager, Uno.Player[] Seats, Image Connected, TMP_Dropdown Rooms, Button Join) BuildUno()
        {
            var lobbyCanvas = new GameObject("Lobby", typeof(RectTransform), typeof(Canvas));
            lobbyCanvas.SetActive(false);
            var lobby = lobbyCanvas.AddComponent<Uno.Lobby>();
            var rooms = Ui<TMP_Dropdown>("Rooms", lobbyCanvas.transform);
            var join = Ui<Button>("Join", lobbyCanvas.transform);
            // Clicking Join calls the lobby's JoinedRoom.
            join.onClick.AddListener(lobby.JoinedRoom);
            LoginScene.Set(lobby, "canvas", lobbyCanvas.GetComponent<Canvas>());
            LoginScene.Set(lobby, "roomsDpd", rooms);
            LoginScene.Set(lobby, "joinBtn", join);
            LoginScene.Set(lobby, "roomName", Ui<TMP_InputField>("Room Name", lobbyCanvas.transform));
            LoginScene.Set(lobby, "createBtn", Ui<Button>("Create", lobbyCanvas.transform));
            var leave = Ui<Button>("Leave", lobbyCanvas.transform);
            leave.gameObject.SetActive(false);
            LoginScene.Set(lobby, "leaveBtn", leave);
            var connected = Ui<Image>("Connected", lobbyCanvas.transform);
            LoginScene.Set(lobbyCanvas.AddComponent<Uno.Connection>(), "isConnected", connected);

            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            canvas.SetActive(false);
            var deck = Ui("Deck", canvas.transform);
            var colors = new[] { Uno.Card.Color.blue, Uno.Card.Color.purple, Uno.Card.Color.red, Uno.Card.Color.yellow };
            int n = 0;
            // Each copy adds, per colour, ten numbers and three specials, then four black wilds
            // alternating changeColor and plussFour; 2 × (4 × 13 + 4) = 112 cards with ids u0 to
            // u111, and only the wilds get four colour overlays.
            for (int copy = 0; copy < 2; copy++)
            {
                foreach (var color in colors)
                {
                    for (int number = 0; number < 10; number++)
                    {
                        UnoCard<Uno.NumericCard>(deck, "u" + n++, color, 0).number = (Uno.NumericCard.Number)number;
                    }

                    foreach (var special in new[] { Uno.SpecialCard.Special.plussTwo, Uno.SpecialCard.Special.changeSense, Uno.SpecialCard.Special.LostTurn })
                    {
                        UnoCard<Uno.SpecialCard>(deck, "u" + n++, color, 0).special = special;
                    }
                }

                for (int i = 0; i < 4; i++)
                {
                    UnoCard<Uno.SpecialCard>(deck, "u" + n++, Uno.Card.Color.black, 4).special = i % 2 == 0 ? Uno.SpecialCard.Special.changeColor : Uno.SpecialCard.Special.plussFour;
                }
            }

            // The Player seats are plain objects made with new, each wired to a nickname, a turn
            // image, a hidden object and its own hand, in the order bottom, right, top, left.
            var seats = new Uno.Player[4];
            var names = new[] { "bottom", "right", "top", "left" };
            for (int i = 0; i < 4; i++)
            {
                var hand = Ui(names[i] + " hand", canvas.transform);
                hand.sizeDelta = new Vector2(700f, 200f);
                var h = hand.gameObject.AddComponent<Uno.Hand>();
                var count = Ui<TextMeshProUGUI>(names[i] + " count", canvas.transform);
                // The count text starts at "0" before any card is dealt.
                count.text = "0";
                LoginScene.Set(h, "countTxt", count);
                LoginScene.Set(h, "getCardTime", 0.05f);
                LoginScene.Set(h, "distributionCurve", AnimationCurve.EaseInOut(0f, 0f, 200f, 100f));
                seats[i] = new Uno.Player();
                LoginScene.Set(seats[i], "nickName", Ui<TextMeshProUGUI>(names[i] + " nickname", canvas.transform));
                LoginScene.Set(seats[i], "turnImg", Ui<Image>(names[i] + " turn", canvas.transform));
                LoginScene.Set(seats[i], "uno", Ui(names[i] + " uno", canvas.transform).gameObject);
                seats[i]._uno.SetActive(false);
                LoginScene.Set(seats[i], "hand", h);
            }

            var panel = Ui<Uno.ChooseColorPanel>("Choose Color", canvas.transform);
            var buttons = Ui("Buttons", panel.transform);
            for (int c = 0; c < 4; c++)
            {
                Ui<Button>("Colour " + c, buttons);
            }

            LoginScene.Set(panel, "colorBtns", buttons);
            LoginScene.Set(panel, "selector", Ui("Selector", panel.transform));
            panel.gameObject.SetActive(false);

            // The manager's object is a child of the game canvas, and the Uno test later finds the
            // Game Over object through the manager's parent.
            var root = Ui("Manager", canvas.transform).gameObject;
            var manager = root.AddComponent<Uno.Manager>();
            LoginScene.Set(manager, "view", root.AddComponent<Uno.View>());
            LoginScene.Set(manager, "chooseColorPanel", panel);
            LoginScene.Set(manager, "deck", deck);
            LoginScene.Set(manager, "field", Ui("Field", canvas.transform));
            for (int i = 0; i < 4; i++)
            {
                LoginScene.Set(manager, names[i] + "Player", seats[i]);
            }

            LoginScene.Set(manager, "right", Ui("Right arrow", canvas.transform).gameObject);
            LoginScene.Set(manager, "left", Ui("Left arrow", canvas.transform).gameObject);
            var uno = Ui<Image>("Uno", canvas.transform).rectTransform;
            uno.gameObject.SetActive(false);
            LoginScene.Set(manager, "unoImg", uno);
            LoginScene.Set(manager, "unoCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
            var over = Ui("Game Over", canvas.transform);
            over.gameObject.SetActive(false);
            LoginScene.Set(manager, "gameOverImg", over);
            // winRobot and loseRobot are inactive children of Game Over, so the end of the test
            // can find them by name and check which one was shown.
            foreach (var robot in new[] { "winRobot", "loseRobot" })
            {
                var r = Ui(robot, over).gameObject;
                r.SetActive(false);
                LoginScene.Set(manager, robot, r);
            }

            LoginScene.Set(manager, "gameOverTxt", Ui<TextMeshProUGUI>("Text", over));
            // The game canvas is activated before the lobby canvas, so the manager is already
            // active when the lobby starts.
            canvas.SetActive(true);
            lobbyCanvas.SetActive(true);
            return (lobby, manager, seats, connected, rooms, join);
        }

        /// <summary>
        /// Text for assertion messages: id, colour, then the number or the special kind.
        /// </summary>
        static string Describe(Uno.Card c) => c.id + " " + c.color + " " + ((c as Uno.NumericCard)?.number.ToString() ?? (c as Uno.SpecialCard)?.special.ToString());

        /// <summary>
        /// Any black card follows; otherwise it is the same colour, number or special check as
        /// Follows, applied to Uno cards.
        /// </summary>
        static bool UnoFollows(Uno.Card card, Uno.Card top) =>
            (card.color == Uno.Card.Color.black || card.color == top.color
                || (card is Uno.NumericCard a && top is Uno.NumericCard b && a.number == b.number)
                || (card is Uno.SpecialCard c && top is Uno.SpecialCard d && c.special == d.special));

        [Fact]
        public void UnoRoomSetsUpByReadyCountsPlaysByTheRulesBotsFillInAndEndsWithThePanel()
        {
            var (lobby, m, seats, connected, rooms, join) = BuildUno();
            Assert.True(Until(() => connected.color == Color.green, 5f), "the lobby was not reached");
            // CreateRemoteRoom returns the room's players; the dropdown must then show two
            // options, a None entry plus the room labelled with its name and 3/4 players.
            var remote = Photon.Pun.StandInCloud.CreateRemoteRoom("Sala", 4, "Beto", "Caro", "Dani");
            Assert.True(Until(() => rooms.options.Count == 2, 5f));
            Assert.Equal("Sala [3/4 Jugadores]", rooms.options[1].text);
            // A second room opens and closes while we look: the lobby's updates name only that room.
            var other = Photon.Pun.StandInCloud.CreateRemoteRoom("Otra", 4, "Eva");
            Assert.True(Until(() => rooms.options.Count == 3, 5f), "the second room is not listed beside the first");
            Assert.Equal(new[] { "None", "Sala [3/4 Jugadores]", "Otra [1/4 Jugadores]" }, rooms.options.Select(o => o.text));
            // Selecting the second room and then removing its only player must drop it from the
            // list and reset the selection to the None entry.
            rooms.value = 2;
            Photon.Pun.StandInCloud.RemovePlayer(other[0]);
            Assert.True(Until(() => rooms.options.Count == 2, 5f), "the closed room is still listed");
            Assert.Equal(0, rooms.value);
            Assert.Equal("Sala [3/4 Jugadores]", rooms.options[1].text);
            // Joining the room that already holds three players fills it to four, which must hide
            // the lobby and start the setup.
            rooms.value = 1;
            join.StandInClick();
            Assert.True(Until(() => !lobby.gameObject.activeSelf, 5f), "joining the full room did not start the game");
            var sent = Photon.Pun.StandInCloud.SentEvents;

            // Each setup step waits for the ready events of all four players.
            void Step(byte code, byte ready, byte next)
            {
                // The step event and this client's own ready event must both appear first; half a
                // second of frames without the next event shows the client waits for the others
                // before the remote ready events are sent.
                Assert.True(Until(() => sent.Any(e => e.Code == code), 20f), "step " + code + " was not sent");
                Assert.True(Until(() => sent.Any(e => e.Code == ready), 20f), "no own ready for " + code);
                StandIn.Run(0.5f);
                Assert.DoesNotContain(sent, e => e.Code == next);
                foreach (var p in remote)
                {
                    Photon.Pun.StandInCloud.SendEventFrom(p, ready, null);
                }

                Assert.True(Until(() => sent.Any(e => e.Code == next), 5f), "step " + next + " did not follow the ready count");
            }

            Step(0, 1, 2);
            // The first setup event lists the three remote nicknames followed by this client's,
            // and the seats are expected to be filled accordingly.
            Assert.Equal(new object[] { "Beto", "Caro", "Dani", Photon.Pun.PhotonNetwork.NickName }, (object[])sent.First(e => e.Code == 0).Content);
            Assert.Equal(Uno.Player.Position.left, seats[0].position);
            Assert.Equal("Beto", seats[1]._nickName.text);
            Step(2, 3, 4);
            // The second setup event's content must equal the deck's child names in order, which
            // are the card ids because UnoCard names each object after its id.
            Assert.Equal((object[])sent.First(e => e.Code == 2).Content, Enumerable.Range(0, m._deck.childCount).Select(i => (object)m._deck.GetChild(i).name));
            Step(4, 5, 6);
            Assert.All(seats, s => Assert.Equal(7, s._hand.Count));
            Step(6, 7, 8);
            // Once the game runs, the first top card is numeric and the turn equals the first
            // element of the event with code 8.
            Assert.True(Until(() => m._isRunning, 5f));
            Assert.IsType<Uno.NumericCard>(Top());
            Assert.Equal((int)((object[])sent.First(e => e.Code == 8).Content)[0], (int)m._turn);

            Uno.Card Top() => m._field.GetChild(m._field.childCount - 1).GetComponent<Uno.Card>();
            Uno.Player Seat(Uno.Player.Position p) => seats.Single(s => s.position == p);
            // Seat index after the given number of steps in the sense's direction; adding 4 before
            // the second % 4 keeps the result non-negative, because C# % keeps the sign of the
            // dividend. Example: from 0, sense left, two steps: (0 - 2) % 4 = -2, then (-2 + 4) %
            // 4 = 2.
            int Next(Uno.Player.Position from, Uno.Manager.Sense sense, int steps) => (((int)from + (sense == Uno.Manager.Sense.right ? 1 : -1) * steps) % 4 + 4) % 4;

            var over = m.transform.parent.Find("Game Over").gameObject;
            var top = Top();
            var turn = m._turn;
            // acted blocks a second move in the same turn; botsOnly is set once the remote players
            // have left; answered counts how many code-10 events have already been answered.
            bool acted = false, botsOnly = false;
            int plays = 0, botPlays = 0, answered = 0;
            var kinds = new System.Collections.Generic.HashSet<string>();
            (Uno.Card Card, Uno.Player.Position Turn, Uno.Manager.Sense Sense, Uno.Player Victim, int Before)? pending = null;

            // stable counts consecutive frames in which the current seat's hand count did not
            // change, and lastCount holds the previous frame's count.
            int stable = 0, lastCount = -1;
            // Checks the card against the previous top, then stores it with the current turn,
            // sense, the next seat in that sense (the draw victim) and that seat's hand count, for
            // the check made when the turn changes.
            void Record(Uno.Card card)
            {
                                Assert.True(UnoFollows(card, top), $"{Describe(card)} does not follow {Describe(top)}");
                var victim = Seat((Uno.Player.Position)Next(m._turn, m._sense, 1));
                pending = (card, m._turn, m._sense, victim, victim._hand.Count);
                top = card;
                plays++;
            }

            // At most 60000 frames of 0.05 s, which is 3000 seconds of game time, or until Game
            // Over is shown.
            for (int frame = 0; frame < 20 * 3000 && !over.activeSelf; frame++)
            {
                StandIn.Frame(0.05f);
                // Each code-10 event this client sent is answered once, with code 11 from every
                // remote player still in the room.
                foreach (var e in sent.Where(e => e.Code == 10).Skip(answered).ToList())
                {
                    answered++;
                    foreach (var p in remote.Where(p => Photon.Pun.PhotonNetwork.CurrentRoom.Players.ContainsValue(p)))
                    {
                        Photon.Pun.StandInCloud.SendEventFrom(p, 11, null);
                    }
                }

                // A new top card in the field that is not the pending card was played by someone
                // else; after the remotes have left, a play off seat 0's turn counts as a bot
                // play.
                if (Top() != top && Top().transform.parent == m._field && !(pending?.Card == Top()))
                {
                    if (botsOnly && m._turn != seats[0].position)
                    {
                        botPlays++;
                    }

                    Record(Top());
                }

                // When the turn moves on, the pending play is checked: changeSense must flip the
                // sense, LostTurn, plussTwo and plussFour skip one seat, draw cards add 2 or 4
                // cards to the victim, and a played wild must have taken a colour. Example: from
                // index 1 with sense right, a LostTurn must give Next(1, right, 2) = 3.
                if (m._turn != turn)
                {
                    Assert.NotNull(pending);
                    var (played, from, sense, victim, before) = pending.Value;
                    var special = (played as Uno.SpecialCard)?.special;
                    kinds.Add(special?.ToString() ?? "number");
                    if (special == Uno.SpecialCard.Special.changeSense)
                    {
                        Assert.NotEqual(sense, m._sense);
                        // After a sense change the expected next seat is counted in the new sense.
                        sense = m._sense;
                    }

                    bool skips = special == Uno.SpecialCard.Special.LostTurn || special == Uno.SpecialCard.Special.plussTwo || special == Uno.SpecialCard.Special.plussFour;
                    Assert.Equal(Next(from, sense, skips ? 2 : 1), (int)m._turn);
                    if (special == Uno.SpecialCard.Special.plussTwo || special == Uno.SpecialCard.Special.plussFour)
                    {
                        Assert.Equal(before + (special == Uno.SpecialCard.Special.plussTwo ? 2 : 4), victim._hand.Count);
                    }

                    Assert.NotEqual(Uno.Card.Color.black, played.color);
                    turn = m._turn;
                    pending = null;
                    acted = false;
                }

                if (m._chooseColorPanel.gameObject.activeSelf)
                {
                    // Picks button plays % 4 and expects the matching colour in the order red,
                    // blue, purple, yellow, together with a code-9 event of two elements carrying
                    // the top card's id.
                    var button = m._chooseColorPanel.GetComponentsInChildren<Button>()[plays % 4];
                    m._chooseColorPanel.ChooseColor(button);
                    m._chooseColorPanel.Confirm();
                    Assert.Equal(new[] { Uno.Card.Color.red, Uno.Card.Color.blue, Uno.Card.Color.purple, Uno.Card.Color.yellow }[plays % 4], Top().color);
                    Assert.Contains(sent, e => e.Code == 9 && ((object[])e.Content)[0].Equals(Top().id) && ((object[])e.Content).Length == 2);
                    continue;
                }

                // No move while this turn's move is made or pending, or while the game is not
                // running.
                if (acted || pending != null || !m._isRunning)
                {
                    continue;
                }

                // A player moves once their hand has settled (a card drawn for want of a play is in).
                var seat = Seat(m._turn);
                // Three frames with the same hand count are needed, so a card drawn for want of a
                // play has arrived before the seat moves.
                stable = seat._hand.Count == lastCount ? stable + 1 : 0;
                lastCount = seat._hand.Count;
                if (stable < 3)
                {
                    continue;
                }

                // The seat's cards in hand order that the game reports as playable; with none the
                // seat waits.
                var playable = Enumerable.Range(0, seat._hand.Count).Select(i => seat._hand._rect.GetChild(i).GetComponent<Uno.Card>()).Where(c => c.CanBePlayed()).ToList();
                if (playable.Count == 0)
                {
                    continue;
                }

                // Special cards are preferred, so every special kind gets played during the game.
                var card = playable.FirstOrDefault(c => c is Uno.SpecialCard) ?? playable[0];
                if (seat == seats[0])
                {
                    // After eight plays, on this client's turn, all remote players leave; this
                    // client must become master and from then on its game plays the empty seats.
                    if (plays >= 8 && !botsOnly)
                    {
                        // The other players leave: this client becomes the master and plays their seats.
                        foreach (var p in remote)
                        {
                            Photon.Pun.StandInCloud.RemovePlayer(p);
                        }

                        Assert.True(Until(() => Photon.Pun.PhotonNetwork.IsMasterClient, 5f));
                        botsOnly = true;
                    }

                    // Recording before playing keeps the frame check above from counting this card
                    // as someone else's play.
                    Record(card);
                    seat._hand.RemoveCard(card, true, 0.1f);
                    card.Play(null);
                    // A coloured card must be announced with code 9 right away; a wild is
                    // announced once its colour is confirmed in the panel.
                    if (card.color != Uno.Card.Color.black)
                    {
                        Assert.Contains(sent, e => e.Code == 9 && ((object[])e.Content)[0].Equals(card.id));
                    }
                }
                else if (!botsOnly)
                {
                    // A remote seat's move is sent as code 9 from the player whose nickname is on
                    // that seat, with the card id and, for a wild, a colour index of plays % 4.
                    var sender = remote.Single(p => p.NickName == seat._nickName.text);
                    Photon.Pun.StandInCloud.SendEventFrom(sender, 9, card.color == Uno.Card.Color.black ? new object[] { card.id, plays % 4 } : new object[] { card.id });
                }

                // Set for every move made, so the same seat does not move twice before the turn
                // changes.
                acted = true;
            }

            // Exactly one hand must be empty; the Game Over text and the robot shown depend on
            // whether it is seat 0's.
            Assert.True(over.activeSelf, "no hand was emptied");
            var winner = seats.Single(s => s._hand.Count == 0);
            Assert.Equal(winner == seats[0] ? "Felicitaciones, has ganado." : "Ya que!", over.GetComponentInChildren<TMP_Text>().text);
            Assert.True(over.transform.Find(winner == seats[0] ? "winRobot" : "loseRobot").gameObject.activeSelf);
            Assert.True(plays > 10 && botPlays > 0, $"plays {plays}, bot plays {botPlays}");
            // Six kinds in total: numbers plus the five specials, so every kind of card has to be
            // played and checked at least once.
            Assert.Equal(6, kinds.Count);
        }
    }
}
