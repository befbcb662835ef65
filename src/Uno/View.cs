/*
 * Runs the networked setup and play of a four-seat Uno table. Each step raises a Photon event, and
 * every receiving client looks up a handler by event code in the dictionary built in Awake, then
 * applies the same change to its local scene. Setup steps pair a request with a ready event: the
 * client that starts a step creates a ViewWaiter, which counts the ready events and calls the
 * step's callback once enough players have answered. Sends are reliable, and a RaiseEvent that
 * reports false is retried on each following frame by a coroutine. Seats, deck, field, turn and
 * the running flag are shared state on Manager.instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using ExitGames.Client.Photon;

namespace Uno
{
    public class View : MonoBehaviour
    {
        /// <summary>
        /// Counter for the step this client started. Each starting method replaces it, so only the
        /// latest step is awaited.
        /// </summary>
        private ViewWaiter viewWaiter;
        private Dictionary<byte, System.Action<object[]>> events;
        /// <summary>
        /// Event codes, used both as RaiseEvent codes and as dictionary keys. A code ending in
        /// Ready acknowledges the step of the same name.
        /// </summary>
        const byte setPlayers = 0;
        const byte setPlayersReady = 1;
        const byte sendDisarrayedDeck = 2;
        const byte sendDisarrayedDeckReady = 3;
        const byte dealToAllPlayers = 4;
        const byte dealToAllPlayersReady = 5;
        const byte setTheFirstNumericCard = 6;
        const byte setTheFirstNumericCardReady = 7;
        const byte choiceFirstPlayer = 8;
        const byte playCard = 9;
        const byte addFieldCardsToDeck = 10;
        const byte addFieldCardsToDeckReady = 11;

        void Awake()
        {
            // Handlers run on every client that receives the event, the sender included when
            // Receivers is All.
            events = new Dictionary<byte, System.Action<object[]>>()
            {
                { setPlayers, (data) => {
                    // The local client's index in the sent list picks the rotation. List order is
                    // bottom, right, top, left, and each client puts itself in the bottom seat: at
                    // index 2 the bottom seat shows data[2], right data[3], top data[0] and left
                    // data[1]. A client whose nickname is not in the list sends no ready.
                    for (int i = 0; i < data.Length; i++)
                        if ((string)data[i] == PhotonNetwork.NickName)
                            switch (i)
                            {
                                // position stores the shared table position, so a Position value
                                // names the same player on every client while the seat objects
                                // differ per screen.
                                case 0:
                                    Manager.instance._bottomPlayer.position = Player.Position.bottom;
                                    Manager.instance._rightPlayer.position = Player.Position.right;
                                    Manager.instance._topPlayer.position = Player.Position.top;
                                    Manager.instance._leftPlayer.position = Player.Position.left;
                                    Manager.instance._bottomPlayer._nickName.text = (string)data[0];
                                    Manager.instance._rightPlayer._nickName.text = (string)data[1];
                                    Manager.instance._topPlayer._nickName.text = (string)data[2];
                                    Manager.instance._leftPlayer._nickName.text = (string)data[3];

                                    SetPlayersReady();
                                    return;
                                case 1:
                                    Manager.instance._bottomPlayer.position = Player.Position.right;
                                    Manager.instance._rightPlayer.position = Player.Position.top;
                                    Manager.instance._topPlayer.position = Player.Position.left;
                                    Manager.instance._leftPlayer.position = Player.Position.bottom;
                                    Manager.instance._bottomPlayer._nickName.text = (string)data[1];
                                    Manager.instance._rightPlayer._nickName.text = (string)data[2];
                                    Manager.instance._topPlayer._nickName.text = (string)data[3];
                                    Manager.instance._leftPlayer._nickName.text = (string)data[0];

                                    SetPlayersReady();
                                    return;
                                case 2:
                                    Manager.instance._bottomPlayer.position = Player.Position.top;
                                    Manager.instance._rightPlayer.position = Player.Position.left;
                                    Manager.instance._topPlayer.position = Player.Position.bottom;
                                    Manager.instance._leftPlayer.position = Player.Position.right;
                                    Manager.instance._bottomPlayer._nickName.text = (string)data[2];
                                    Manager.instance._rightPlayer._nickName.text = (string)data[3];
                                    Manager.instance._topPlayer._nickName.text = (string)data[0];
                                    Manager.instance._leftPlayer._nickName.text = (string)data[1];

                                    SetPlayersReady();
                                    return;
                                case 3:
                                    Manager.instance._bottomPlayer.position = Player.Position.left;
                                    Manager.instance._rightPlayer.position = Player.Position.bottom;
                                    Manager.instance._topPlayer.position = Player.Position.right;
                                    Manager.instance._leftPlayer.position = Player.Position.top;
                                    Manager.instance._bottomPlayer._nickName.text = (string)data[3];
                                    Manager.instance._rightPlayer._nickName.text = (string)data[0];
                                    Manager.instance._topPlayer._nickName.text = (string)data[1];
                                    Manager.instance._leftPlayer._nickName.text = (string)data[2];

                                    SetPlayersReady();
                                    return;
                                default:
                                    return;
                            }
                    }
                },
                { setPlayersReady, (data) => {
                    // Only a client holding a waiter counts acknowledgements. The ready events
                    // still reach everyone because they are sent to All.
                    if (viewWaiter != null)
                        viewWaiter._Readys++;
                    }
                },
                { sendDisarrayedDeck, (data) => {
                    // Every card is first detached, then reattached in the order of the received
                    // names. This makes the deck's sibling order match the sender's on every
                    // client, and later steps address deck cards by that order. Cards whose names
                    // are not in data stay under the root.
                    List<RectTransform> deck = Manager.instance._deck.Cast<RectTransform>().ToList();
                    for (int i = 0; i < deck.Count; i++)
                        deck[i].SetParent(deck[i].root);
                    for (int i = 0; i < data.Length; i++)
                        for (int j = 0; j < deck.Count; j++)
                            if (deck[j].gameObject.name == (string)data[i])
                            {
                                deck[j].SetParent(Manager.instance._deck);
                                // Removing the matched card stops a repeated name from matching
                                // the same object twice.
                                deck.Remove(deck[j]);
                                break;
                            }
                    SendDisarrayedDeckReady();
                    }
                },
                { sendDisarrayedDeckReady, (data) => {
                    if (viewWaiter != null)
                        viewWaiter._Readys++;
                    }
                },
                { dealToAllPlayers, (data) => {
                    // Each client deals locally instead of receiving hands, relying on the
                    // synchronized deck order.
                    StartCoroutine(DealCoroutine());
                    }
                },
                { dealToAllPlayersReady, (data) => {
                    if (viewWaiter != null)
                        viewWaiter._Readys++;
                    }
                },
                { setTheFirstNumericCard, (data) => {
                    // data[0] is an int sibling index, so this calls the overload that animates
                    // the card, not the one that sends.
                    StartCoroutine(SetTheFirstNumericCardCoroutine((int)data[0]));
                    }
                },
                { setTheFirstNumericCardReady, (data) => {
                    if (viewWaiter != null)
                        viewWaiter._Readys++;
                    }
                },
                { choiceFirstPlayer, (data) => {
                    FModHandler.Play("event:/MiniGameUno/ChangeTurn");
                    // The value 0 to 3 chosen in ChoiceFirstPlayer is cast straight to
                    // Player.Position.
                    Manager.instance._turn = (Player.Position)data[0];
                    Manager.instance._isRunning = true;
                    }
                },
                { playCard, (data) => {
                    // RemoveCard yields null when the id is not in the current player's hand yet.
                    // AwaitCardCoroutine then keeps looking for it.
                    Card card = Manager.instance._currentPlayer._hand.RemoveCard((string)data[0]);
                    if (card == null)
                        StartCoroutine(AwaitCardCoroutine(data));
                    else
                        StartCoroutine(PlayCardCoroutine(card, () => {
                            // A one-element payload is a plain play. A second element is the
                            // chosen color passed to Play.
                            if (data.Length == 1)
                                card.Play();
                            else
                                card.Play((int)data[1]);
                        }));
                    }
                },
                { addFieldCardsToDeck, (data) => {
                    StartCoroutine(AddFieldCardsToDeckCoroutine(data));
                    }
                },
                { addFieldCardsToDeckReady, (data) => {
                    if (viewWaiter != null)
                        viewWaiter._Readys++;
                    }
                }
            };
        }

        /// <summary>
        /// Subscribing in OnEnable and removing in OnDisable keeps a single registration across
        /// enable cycles.
        /// </summary>
        void OnEnable() => PhotonNetwork.NetworkingClient.EventReceived += NetworkingClientEventReceived;

        void OnDisable() => PhotonNetwork.NetworkingClient.EventReceived -= NetworkingClientEventReceived;

        private void NetworkingClientEventReceived(EventData data)
        {
            // Codes without a handler are ignored. Ready events carry null, which the cast passes
            // through and those handlers never read.
            if (events.ContainsKey(data.Code))
                events[data.Code]((object[])data.CustomData);
        }

        /// <summary>
        /// Starts the seating step. outputMethod runs once all players, this one included, have
        /// sent setPlayersReady.
        /// </summary>
        public void SetPlayers(System.Action outputMethod)
        {
            viewWaiter = new ViewWaiter(ReceiverGroup.All, () => outputMethod?.Invoke());
            // Nicknames go out in the room's dictionary order, so every client seats from the same
            // list rather than building its own.
            object[] data = System.Array.ConvertAll(PhotonNetwork.CurrentRoom.Players.Values.ToArray(), player => (object)player.NickName);
            StartCoroutine(SetPlayersCoroutine(data));
        }

        IEnumerator SetPlayersCoroutine(object[] data)
        {
            // RaiseEvent returns false when the operation can't be sent, and the loop tries again
            // on the next frame.
            while (!PhotonNetwork.RaiseEvent(setPlayers, data, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Set players sended");
        }

        /// <summary>
        /// Each client calls this from its setPlayers handler, so the starting client receives one
        /// ready per seated player.
        /// </summary>
        public void SetPlayersReady() => StartCoroutine(SetPlayersReadyCoroutine());

        IEnumerator SetPlayersReadyCoroutine()
        {
            while (!PhotonNetwork.RaiseEvent(setPlayersReady, null, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Set players ready sended");
        }

        /// <summary>
        /// data is the ordered list of card names from which every client's handler rebuilds its
        /// deck.
        /// </summary>
        public void SendDisarrayedDeck(object[] data, System.Action outputMethod)
        {
            viewWaiter = new ViewWaiter(ReceiverGroup.All, () => outputMethod?.Invoke());
            StartCoroutine(SendDisarrayedDeckCoroutine(data));
        }

        IEnumerator SendDisarrayedDeckCoroutine(object[] data)
        {
            while (!PhotonNetwork.RaiseEvent(sendDisarrayedDeck, data, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Disarray deck sended");
        }

        /// <summary>
        /// Sent by each client once its own deck has been reordered.
        /// </summary>
        public void SendDisarrayedDeckReady() => StartCoroutine(SendDisarrayedDeckReadyCoroutine());

        IEnumerator SendDisarrayedDeckReadyCoroutine()
        {
            while (!PhotonNetwork.RaiseEvent(sendDisarrayedDeckReady, null, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Disarray deck ready sended");
        }

        public void DealToAllPlayers(System.Action outputMethod)
        {
            viewWaiter = new ViewWaiter(ReceiverGroup.All, () => outputMethod?.Invoke());
            StartCoroutine(DealToAllPlayersCoroutine());
        }

        IEnumerator DealToAllPlayersCoroutine()
        {
            while (!PhotonNetwork.RaiseEvent(dealToAllPlayers, null, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Deal to all players sended");
        }

        /// <summary>
        /// Deals seven cards to each table position in the order bottom, right, top, left. The pass
        /// flag makes each deal finish before the next one starts. The third argument is true only
        /// for _bottomPlayer, the local seat.
        /// </summary>
        private IEnumerator DealCoroutine()
        {
            bool pass = false;
            if (Manager.instance._bottomPlayer.position == Player.Position.bottom)
                Manager.instance.Deal(Manager.instance._bottomPlayer._hand, 7, true, () => pass = true);
            else if (Manager.instance._rightPlayer.position == Player.Position.bottom)
                Manager.instance.Deal(Manager.instance._rightPlayer._hand, 7, false, () => pass = true);
            else if (Manager.instance._topPlayer.position == Player.Position.bottom)
                Manager.instance.Deal(Manager.instance._topPlayer._hand, 7, false, () => pass = true);
            else
                Manager.instance.Deal(Manager.instance._leftPlayer._hand, 7, false, () => pass = true);
            while (!pass)
                yield return null;
            // pass is reset before each deal because all four callbacks share the one flag.
            pass = false;
            if (Manager.instance._bottomPlayer.position == Player.Position.right)
                Manager.instance.Deal(Manager.instance._bottomPlayer._hand, 7, true, () => pass = true);
            else if (Manager.instance._rightPlayer.position == Player.Position.right)
                Manager.instance.Deal(Manager.instance._rightPlayer._hand, 7, false, () => pass = true);
            else if (Manager.instance._topPlayer.position == Player.Position.right)
                Manager.instance.Deal(Manager.instance._topPlayer._hand, 7, false, () => pass = true);
            else
                Manager.instance.Deal(Manager.instance._leftPlayer._hand, 7, false, () => pass = true);
            while (!pass)
                yield return null;
            pass = false;
            if (Manager.instance._bottomPlayer.position == Player.Position.top)
                Manager.instance.Deal(Manager.instance._bottomPlayer._hand, 7, true, () => pass = true);
            else if (Manager.instance._rightPlayer.position == Player.Position.top)
                Manager.instance.Deal(Manager.instance._rightPlayer._hand, 7, false, () => pass = true);
            else if (Manager.instance._topPlayer.position == Player.Position.top)
                Manager.instance.Deal(Manager.instance._topPlayer._hand, 7, false, () => pass = true);
            else
                Manager.instance.Deal(Manager.instance._leftPlayer._hand, 7, false, () => pass = true);
            while (!pass)
                yield return null;
            // The last deal sends the ready event from its callback instead of setting pass.
            pass = false;
            if (Manager.instance._bottomPlayer.position == Player.Position.left)
                Manager.instance.Deal(Manager.instance._bottomPlayer._hand, 7, true, () => DealToAllPlayersReady());
            else if (Manager.instance._rightPlayer.position == Player.Position.left)
                Manager.instance.Deal(Manager.instance._rightPlayer._hand, 7, false, () => DealToAllPlayersReady());
            else if (Manager.instance._topPlayer.position == Player.Position.left)
                Manager.instance.Deal(Manager.instance._topPlayer._hand, 7, false, () => DealToAllPlayersReady());
            else
                Manager.instance.Deal(Manager.instance._leftPlayer._hand, 7, false, () => DealToAllPlayersReady());
        }

        /// <summary>
        /// Sent by each client after its own last deal completes.
        /// </summary>
        public void DealToAllPlayersReady() => StartCoroutine(DealToAllPlayersReadyCoroutine());

        IEnumerator DealToAllPlayersReadyCoroutine()
        {
            while (!PhotonNetwork.RaiseEvent(dealToAllPlayersReady, null, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Deal to all players ready sended");
        }

        public void SetTheFirstNumericCard(System.Action outputMethod)
        {
            viewWaiter = new ViewWaiter(ReceiverGroup.All, () => outputMethod?.Invoke());
            // Random.Range with ints excludes the maximum, so the index is always a valid child.
            // Draws repeat until a NumericCard is hit, so the deck must hold at least one.
            int siblingIndex = Random.Range(0, Manager.instance._deck.childCount);
            while(!(Manager.instance._deck.GetChild(siblingIndex).gameObject.GetComponent<Card>() is NumericCard))
                siblingIndex = Random.Range(0, Manager.instance._deck.childCount);
            // The index is sent rather than the card. It picks the same card everywhere only
            // because the deck order was synchronized earlier.
            object[] data = new object[] { siblingIndex };
            StartCoroutine(SetTheFirstNumericCardCoroutine(data));
        }

        /// <summary>
        /// Sends the chosen index to all clients, this one included, and each of them animates the
        /// card.
        /// </summary>
        IEnumerator SetTheFirstNumericCardCoroutine(object[] data)
        {
            while (!PhotonNetwork.RaiseEvent(setTheFirstNumericCard, data, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Set the first numeric card sended");
        }

        public IEnumerator SetTheFirstNumericCardCoroutine(int siblingIndex)
        {
            Card card = Manager.instance._deck.GetChild(siblingIndex).gameObject.GetComponent<Card>();
            card._rect.SetParent(Manager.instance._field);
            // The card takes the field size of 308 by 512 at once, while its position and tilt are
            // animated.
            card._rect.sizeDelta = new Vector2(308f, 512f);
            card.gameObject.SetActive(true);
            Vector3 initialLocalPosition = card._rect.localPosition;
            Vector3 finalLocalPosition = Vector3.zero;
            Vector3 initialLocalEulerAngles = card._rect.localEulerAngles;
            // The tilt is drawn on each client, so it can differ between screens.
            Vector3 finalLocalEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-10f, 10f));
            float startTime = Time.time;
            // t = elapsed / 0.5 runs linearly from 0 toward 1. At 0.25 s the card is halfway to
            // the centre and halfway to its tilt.
            while (Time.time <= startTime + 0.5f)
            {
                card._rect.localPosition = initialLocalPosition + (finalLocalPosition - initialLocalPosition) * ((Time.time - startTime) / 0.5f);
                card._rect.localEulerAngles = initialLocalEulerAngles + (finalLocalEulerAngles - initialLocalEulerAngles) * ((Time.time - startTime) / 0.5f);
                yield return null;
            }
            // The last frame usually stops short of t = 1, so the final values are set exactly.
            card._rect.localPosition = finalLocalPosition;
            card._rect.localEulerAngles = finalLocalEulerAngles;
            SetTheFirstNumericCardReady();
        }

        public void SetTheFirstNumericCardReady() => StartCoroutine(SetTheFirstNumericCardReadyCoroutine());

        IEnumerator SetTheFirstNumericCardReadyCoroutine()
        {
            while (!PhotonNetwork.RaiseEvent(setTheFirstNumericCardReady, null, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Set the first numeric card ready sended");
        }

        public void ChoiceFirstPlayer()
        {
            // Random.Range(0, 4) yields 0 to 3, one value per position. No waiter is created, so
            // nothing waits for acknowledgement.
            object[] data = new object[] { Random.Range(0, 4) };
            StartCoroutine(ChoiceFirstPlayerCoroutine(data));
        }

        IEnumerator ChoiceFirstPlayerCoroutine(object[] data)
        {
            while (!PhotonNetwork.RaiseEvent(choiceFirstPlayer, data, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Choice first player sended");
        }

        /// <summary>
        /// The event carries [id] or [id, color]. A non-null int? boxes as an int, so the handler
        /// can unbox it with (int). By default the event goes to Others, so the sender's own client
        /// is not sent it.
        /// </summary>
        public void PlayCard(string id, int? color = null, ReceiverGroup receiverGroup = ReceiverGroup.Others)
        {
            List<object> lista = new List<object>
            {
                id
            };
            if (color != null)
                lista.Add(color);
            StartCoroutine(PlayCardCoroutine(lista.ToArray(), receiverGroup));
        }

        IEnumerator PlayCardCoroutine(object[] data, ReceiverGroup receiverGroup)
        {
            while (!PhotonNetwork.RaiseEvent(playCard, data, new RaiseEventOptions() { Receivers =  receiverGroup}, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Play card sended");
        }

        /// <summary>
        /// Move, rotate and scale are handed to the card's own 0.5 s calls. The size is
        /// interpolated here over the same 0.5 s, and output runs after that loop ends.
        /// </summary>
        public IEnumerator PlayCardCoroutine(Card card, System.Action output)
        {
            card._rect.SetParent(Manager.instance._field);
            card.LocalMove(Vector3.zero, 0.5f);
            card.LocalRotate(card._rect.localEulerAngles, new Vector3(0f, 0f, UnityEngine.Random.Range(-10f, 10f)), 0.5f);
            card.LocalScale(new Vector3(0.666666508f, 0.727272689f, 0.727272511f), 0.5f);
            Vector2 initialSizeDelta = card._rect.sizeDelta;
            Vector2 finalSizeDelta = new Vector2(308f, 512f);
            float startTime = Time.time;
            while (Time.time <= startTime + 0.5f)
            {
                card._rect.sizeDelta = initialSizeDelta + (finalSizeDelta - initialSizeDelta) * ((Time.time - startTime) / 0.5f);
                yield return null;
            }
            output();
        }

        IEnumerator AwaitCardCoroutine(object[] data)
        {
            // The card is looked up again on every frame for up to 10 s until it reaches the hand.
            Card card = Manager.instance._currentPlayer._hand.RemoveCard((string)data[0]);
            float time = Time.time;
            while (card == null && Time.time <= time + 10f)
            {
                yield return null;
                card = Manager.instance._currentPlayer._hand.RemoveCard((string)data[0]);
            }
            // After the wait, all Card components, inactive ones included, are searched by id. A
            // card that is found is activated and Clean(true) is called on it before it is played.
            if (card == null)
            {
                Card[] cards = FindObjectsOfType<Card>(true);
                for (int i = 0; i < cards.Length; i++)
                    if ((string)data[0] == cards[i].id)
                    {
                        card = cards[i];
                        card.gameObject.SetActive(true);
                        card.Clean(true);
                        break;
                    }
            }
            StartCoroutine(PlayCardCoroutine(card, () => {
                if (data.Length == 1)
                    card.Play();
                else
                    card.Play((int)data[1]);
            }));
        }

        /// <summary>
        /// Starts returning the field to the deck. outputMethod runs once every player has sent
        /// addFieldCardsToDeckReady.
        /// </summary>
        public void AddFieldCardsToDeck(System.Action outputMethod)
        {
            viewWaiter = new ViewWaiter(ReceiverGroup.All, () => outputMethod());
            StartCoroutine(AddFieldCardsToDeckCoroutine());
        }

        IEnumerator AddFieldCardsToDeckCoroutine()
        {
            List<Card> field = new List<Card>();
            // childCount - 1 skips the last child. SetParent appends, so that child is the card
            // most recently moved to the field, and it stays there.
            for (int i = 0; i < Manager.instance._field.childCount - 1; i++)
                field.Add(Manager.instance._field.GetChild(i).gameObject.GetComponent<Card>());
            List<object> disarray = new List<object>();
            // Each pass draws one remaining card at random and removes it, a draw without
            // replacement. With 4 field children, 3 ids are sent in random order and the fourth
            // stays.
            for (int i = 0; i < Manager.instance._field.childCount - 1; i++)
            {
                int siblingIndex = Random.Range(0, field.Count);
                disarray.Add(field[siblingIndex].id);
                field.RemoveAt(siblingIndex);
            }
            // Sent to All, so the starting client also runs the handler that moves the cards.
            while (!PhotonNetwork.RaiseEvent(addFieldCardsToDeck, disarray.ToArray(), new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Add field cards to deck sended");
        }

        IEnumerator AddFieldCardsToDeckCoroutine(object[] data)
        {
            // _isRunning is cleared while the cards move and set again only after the last one.
            Manager.instance._isRunning = false;
            // Cards are reattached in the received order, so the deck order ends up the same on
            // every client. Each card takes 0.05 s, so 3 cards take about 0.15 s.
            for (int i = 0; i < data.Length; i++)
                for (int j = 0; j < Manager.instance._field.childCount; j++)
                {
                    GameObject cardGameObject = Manager.instance._field.GetChild(j).gameObject;
                    if (cardGameObject.GetComponent<Card>().id == (string)data[i])
                    {
                        cardGameObject.GetComponent<Card>()._rect.SetParent(Manager.instance._deck);
                        cardGameObject.GetComponent<Card>().LocalMove(Vector3.zero, 0.05f);
                        cardGameObject.GetComponent<Card>().LocalRotate(new Vector3(45f, 180f, 0f), 0.05f);
                        cardGameObject.GetComponent<Card>().LocalScale(Vector3.one, 0.05f);
                        yield return new WaitForSeconds(0.05f);
                        // For changeColor and plussFour cards, color goes back to black and the
                        // first active child object of the card is hidden.
                        if (cardGameObject.GetComponent<Card>() is SpecialCard)
                            if (((SpecialCard)cardGameObject.GetComponent<Card>()).special == SpecialCard.Special.changeColor || ((SpecialCard)cardGameObject.GetComponent<Card>()).special == SpecialCard.Special.plussFour)
                            {
                                cardGameObject.GetComponent<Card>().color = Card.Color.black;
                                for (int k = 0; k < cardGameObject.GetComponent<Card>()._rect.childCount; k++)
                                {
                                    GameObject child = cardGameObject.GetComponent<Card>()._rect.GetChild(k).gameObject;
                                    if (child.activeSelf)
                                    {
                                        child.SetActive(false);
                                        break;
                                    }
                                }
                            }
                        // Returned cards are inactive. The first-card and play paths activate
                        // cards again when they use them.
                        cardGameObject.SetActive(false);
                        break;
                    }
                }
            Manager.instance._isRunning = true;
            AddFieldCardsToDeckReady();
        }

        /// <summary>
        /// Sent after every returned card has been processed on this client.
        /// </summary>
        public void AddFieldCardsToDeckReady() => StartCoroutine(AddFieldCardsToDeckReadyCoroutine());

        IEnumerator AddFieldCardsToDeckReadyCoroutine()
        {
            while (!PhotonNetwork.RaiseEvent(addFieldCardsToDeckReady, null, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, SendOptions.SendReliable))
                yield return null;

            Debug.Log(PhotonNetwork.NickName + ": Add field cards to deck ready sended");
        }
    }
}
