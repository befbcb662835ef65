using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using System;
using UnityEngine;
using HideNSeek.Managers;
using ExitGames.Client.Photon;

namespace TalleRa.Net
{
    public class View : MonoBehaviourPun // Puente de las comunicaciones con los próximos jugadores entrantes y el Máster
    {
        public static View instance;
        public ViewWaiter viewWaiter;
        private Dictionary<byte, Action<object[]>> events;
        /// <summary>
        /// The event codes are the wire protocol. Every client must use the same byte per event,
        /// and each code is used both as a key in the events table and as the code that is raised.
        /// </summary>
        private const byte sendNicknames = 0, sendDeck = 1, sendDeckReady = 2, deal = 3, sendHandReady = 4, sendReorderedDeck = 5, sendReorderedDeckReady = 6,
            sendFirstNumericCard = 7, sendFirstNumericCardReady = 8, sendInitialTurn = 9, playCard = 10, pass = 11, changeColor = 12, plussTwo = 13, plussFour = 14, plussFourReady = 15;
        private void Awake()
        {
            instance = this;
            FindObjectOfType<UIManager>().OnRoomFilled += () => { if (UIManager.nicknames != null) SendNicknames(UIManager.nicknames); };
            // The table maps each event code to its handler. A code with no entry is ignored on
            // receipt, so a new event needs both an entry here and a sender below.
            events = new Dictionary<byte, Action<object[]>>
            {
                { sendNicknames, (data) => // Se envian los Nicknames
                {
                    Debug.Log("Send Nicknames");
                    // Four string nicknames are required, in seat order starting with the Master
                    // at index 0. A shorter or non-string payload is dropped without any effect.
                    if(!HasStrings(data, 4))
                        return;
                    // The shared seat list is filled only the first time. A later nickname event
                    // can still reseat this client, but it cannot overwrite the list that
                    // sendInitialTurn relies on.
                    if(UIManager.nicknames == null)
                    {
                        UIManager.nicknames = new List<string>();
                        for(int i = 0; i < data.Length; i++) 
                            UIManager.nicknames.Add((string)data[i]);
                    }
                    // The index of the local nickname is this client's seat. The four names are
                    // then rotated so that the local player is always mainPlayer and the others
                    // follow to the right, top and left.
                    for(int i = 0; i < data.Length; i++)
                    {
                        if((string)data[i] == Connector.nickname)
                        {
                            switch(i)
                            {
                                case 0: // Master => 0 == Local
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.mainPlayer, (string)data[0]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.rightPlayer, (string)data[1]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.topPlayer, (string)data[2]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.leftPlayer, (string)data[3]);
                                    // Only the client in seat 0 creates a waiter here. It waits
                                    // for four sendDeckReady events and then starts the deal, so
                                    // the deal can never begin before every client has confirmed
                                    // the deck.
                                    viewWaiter = new ViewWaiter(4, () => 
                                    { 
                                        Deal();
                                    });
                                    Manager._Instance<OnlineManager>().DisarrayCards();
                                    break;
                                case 1: // Right => 1 == Local
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.mainPlayer, (string)data[1]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.rightPlayer, (string)data[2]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.topPlayer, (string)data[3]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.leftPlayer, (string)data[0]);
                                    break;
                                case 2: // Top => 2 == Local
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.mainPlayer, (string)data[2]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.rightPlayer, (string)data[3]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.topPlayer, (string)data[0]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.leftPlayer, (string)data[1]);
                                    break;
                                case 3: // Left => 3 == Local
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.mainPlayer, (string)data[3]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.rightPlayer, (string)data[0]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.topPlayer, (string)data[1]);
                                    Manager._Instance<OnlineManager>().SetNickname(Manager.Turn.leftPlayer, (string)data[2]);
                                    break;
                            }
                            break;
                        }
                    }
                } },
                { sendDeck, (data) => // Se envia la baraja desordenada
                {
                    Debug.Log("Send Deck");
                    // Passing data.Length makes every element of the deck payload be checked as a
                    // string, whatever the size of the deck.
                    if(!HasStrings(data, data.Length))
                        return;
                    Manager._Instance<OnlineManager>().ArrayCards(data, false);
                } },
                { sendDeckReady, (data) => // Se envia la orden de actualizar la cantidad de jugadores confirmados
                {
                    Debug.Log("Send Deck Ready");
                    // A waiter exists only on the client that created it, so on every other client
                    // these ready counts do nothing.
                    if(viewWaiter != null)
                        viewWaiter._Readys++;
                 } },
                { deal, (data) => // El jugador en la posición View.instance.photonView.viewID == 1 confirma éste evento para él y los demás jugadores
                {
                    Debug.Log("Deal");
                    Manager._Instance<OnlineManager>().Deal();
                } },
                { sendHandReady, (data) => // Se envia la orden de actualizar la cantidad de jugadores confirmados
                {
                    if(viewWaiter != null)
                        viewWaiter._Readys++;
                } },
                { sendReorderedDeck, (data) => // Se envia la baraja ordenada que se implementará en cada partida
                {
                    if(!HasStrings(data, data.Length))
                        return;
                    Manager._Instance<OnlineManager>().ArrayCards(data, true);
                } },
                { sendReorderedDeckReady, (data) => // Se envia la orden de actualizar la cantidad de jugadores confirmados
                {
                    if(viewWaiter != null)
                        viewWaiter._Readys++;
                } },
                { sendFirstNumericCard, (data) => // Se envia en la 1era carta como en la posición View.instance.photonView.viewID == 1
                {
                    // The sibling index travels as a string because HasStrings rejects any payload
                    // element that is not a string.
                    if(!HasStrings(data, 1) || !int.TryParse((string)data[0], out int siblingIndex))
                        return;
                    StartCoroutine(Manager._Instance<OnlineManager>().SetTheFirstNumericCard(siblingIndex));
                } },
                { sendFirstNumericCardReady, (data) => // Se envia la orden de actualizar la cantidad de jugadores confirmados
                {
                    if(viewWaiter != null)
                        viewWaiter._Readys++;
                } },
                { sendInitialTurn, (data) => // Se envia el turno inicial decidido por la carta
                {
                    // The turn is sent as the sender's seat number. Each receiver converts it to
                    // its own view of the table using the same rotation as the nickname mapping.
                    // For example, with the local player in seat 2, turn 0 is topPlayer.
                    if(UIManager.nicknames == null || !HasStrings(data, 1) || !int.TryParse((string)data[0], out int turn))
                        return;
                    for(int i = 0; i < UIManager.nicknames.Count; i++)
                    {
                        if(UIManager.nicknames[i] == Connector.nickname)
                        {
                            // Seat 0 has no case here because this event is raised for Others
                            // only, so the client that sends it never receives it.
                            switch(i)
                            {
                                case 1: // Right => 1 == Local
                                    switch(turn)
                                    {
                                        case 0:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.leftPlayer);
                                            break;
                                        case 1:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.mainPlayer);
                                            break;
                                        case 2:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.rightPlayer);
                                            break;
                                        case 3:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.topPlayer);
                                            break;
                                    }
                                    break;
                                case 2: // Top => 2 == Local
                                    switch(turn)
                                    {
                                        case 0:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.topPlayer);
                                            break;
                                        case 1:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.leftPlayer);
                                            break;
                                        case 2:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.mainPlayer);
                                            break;
                                        case 3:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.rightPlayer);
                                            break;
                                    }
                                    break;
                                case 3: // Left => 3 == Local
                                    switch(turn)
                                    {
                                        case 0:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.rightPlayer);
                                            break;
                                        case 1:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.topPlayer);
                                            break;
                                        case 2:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.leftPlayer);
                                            break;
                                        case 3:
                                            Manager._Instance<OnlineManager>().DecideTurn((int)Manager.Turn.mainPlayer);
                                            break;
                                    }
                                    break;
                            }
                            break;
                        }
                    }
                } },
                { playCard, (data) => // Se envía la carta jugada en la mano de un jugador y se le indica que la juegue en la pileta de descarte
                {
                    if(!HasStrings(data, 3))
                        return;
                    Hand hand = Manager._Instance<OnlineManager>().GetHand((string)data[0]);
                    if(hand == null || !int.TryParse((string)data[1], out int siblingIndex))
                        return;
                    Card card = null;
                    Debug.Log(siblingIndex);
                    // An index outside the hand means the copies of the hand no longer agree. In
                    // that case the card is found by its id anywhere in the scene and moved into
                    // this hand first, so that the RemoveCard call below still applies.
                    if(siblingIndex >= 0 && siblingIndex < hand.Count)
                    {
                        card = hand.GetCardAt(siblingIndex);
                    }
                    else
                    {
                        Card[] cards = FindObjectsOfType<Card>(true);
                        for(int i = 0; i < cards.Length; i++)
                        {
                            if(cards[i].GetComponent<Card>().id == (string)data[2])
                            {
                                card = cards[i].GetComponent<Card>();
                                hand.AddCard(card);
                                break;
                            }
                        }
                    }
                    // If the card cannot be found by index or by id, the play is dropped on this
                    // client.
                    if(card == null)
                        return;
                    hand.RemoveCard(card);
                    StartCoroutine(Manager._Instance<OnlineManager>().PlayCard(card, () =>
                    {
                        card.Play(hand, card._Rect.GetSiblingIndex(), (string)data[2]);
                    }));
                } },
                { pass, (data) => // Se indica que un jugador no puede jugar y debe tomar una carta del mazo
                {
                    if(!HasStrings(data, 1))
                        return;
                    Manager._Instance<OnlineManager>().Pass((string)data[0]);
                } },
                { changeColor, (data) => // Se indica que cambie el color de la mesa con el nuevo color escogido
                {
                    // TryParse also accepts numeric strings that are not defined in the enum,
                    // which is why IsDefined is checked as well before the colour is applied.
                    if(!HasStrings(data, 1) || !Enum.TryParse((string)data[0], out Card.Color color) || !Enum.IsDefined(typeof(Card.Color), color))
                        return;
                    Manager._Instance<OnlineManager>()._ChooseColorPanel.Confirm((int)color);
                } },
                { plussTwo, (data) => // Se envía el jugador y se le indica que tome 2 cartas más antes de la primera vez
                {
                    if(!HasStrings(data, 1))
                        return;
                    Manager._Instance<OnlineManager>().PlussTwo((string)data[0]);
                } },
                { plussFour, (data) => // Se envía el jugador y se le indica que tome 4 cartas más antes de la primera vez
                {
                    if(!HasStrings(data, 1))
                        return;
                    Manager._Instance<OnlineManager>().PlussFour((string)data[0]);
                } },
                { plussFourReady, (data) => // Se envia la orden de actualizar la cantidad de jugadores confirmados
                {
                    if(viewWaiter != null)
                        viewWaiter._Readys++;
                } },
            };
        }
        private void OnEnable()
        {
            PhotonNetwork.NetworkingClient.EventReceived += NetworkingClientEventReceived;
        }
        private void OnDisable()
        {
            PhotonNetwork.NetworkingClient.EventReceived -= NetworkingClientEventReceived;
        }
        /// <summary>
        /// Only events that have a registered code and an object[] payload reach a handler. Any
        /// other event is ignored.
        /// </summary>
        void NetworkingClientEventReceived(EventData obj)
        {
            if (events.TryGetValue(obj.Code, out Action<object[]> handler) && obj.CustomData is object[] data)
            {
                handler(data);
            }
        }
        /// <summary>
        /// This checks that the first count elements are strings. Any elements after count are not
        /// checked.
        /// </summary>
        private static bool HasStrings(object[] data, int count)
        {
            if (data == null || data.Length < count)
                return false;
            for (int i = 0; i < count; i++)
                if (!(data[i] is string))
                    return false;
            return true;
        }
        public void SendNicknames(List<string> nicknames) // No es región Static
        {
            // At least four nicknames are expected, and their order fixes the seats used by every
            // client.
            object[] content = new object[] { nicknames[0], nicknames[1], nicknames[2], nicknames[3] }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(sendNicknames, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void SendDeck(RectTransform deck) // Método de los Eventos por Código que permite la comunicación
        {
            List<object> content = new List<object>(); // Array con información del evento
            // The deck is sent as the names of the card objects, in child order, so receivers
            // rebuild the deck from those names in that same order.
            foreach(RectTransform card in deck)
                content.Add(card.gameObject.name);
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(sendDeck, content.ToArray(), raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void SendDeckReady()
        {
            object[] content = new object[] { }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(sendDeckReady, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        private void Deal()
        {
            // This is a two-stage handshake. First four hand-ready events start the first-card
            // step. That step then waits for three first-card-ready events, because the sender is
            // not among the receivers.
            viewWaiter = new ViewWaiter(4, () => // Cuando están listas todas las manos, se le vuelve a indicar a las manos que carten en distintas posiciones para recibir la baraja ordenada que se implementará para la partida
            {
                // Three confirmations are needed because SendFirstNumericCardReady is raised for
                // Others only, so the Master receives one from each of the other three players.
                viewWaiter = new ViewWaiter(3, () => // Cuando están listas todas las manos otra vez, se le indica al Master que comience la partida de forma aleatoria.
                {
                    Manager._Instance<OnlineManager>().DecideTurn();
                });
                StartCoroutine(Manager._Instance<OnlineManager>().SetTheFirstNumericCard());
            });
            object[] content = new object[] { }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(deal, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void SendHandReady()
        {
            object[] content = new object[] { }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(sendHandReady, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void SendReorderedDeck(RectTransform deck)
        {
            List<object> content = new List<object>(); // Array con información del evento
            foreach(RectTransform card in deck)
                content.Add(card.gameObject.name);
            // The reordered deck goes to Others only, because the sender already holds this order.
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(sendReorderedDeck, content.ToArray(), raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void SendReorderedDeckReady()
        {
            object[] content = new object[] { }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(sendReorderedDeckReady, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void SendFirstNumericCard(int siblingIndex)
        {
            // The index is turned into a string because every receiving handler expects string
            // payloads.
            object[] content = new object[] { "" + siblingIndex }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(sendFirstNumericCard, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void SendFirstNumericCardReady() // Se envia la orden de actualizar la cantidad de jugadores confirmados
        {
            FModHandler.Play("event:/MiniGameUno/ChangeTurn");
            object[] content = new object[] { }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(sendFirstNumericCardReady, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void SendInitialTurn(int turn)
        {
            object[] content = new object[] { "" + turn }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(sendInitialTurn, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void PlayCard(string player, int siblingIndex, string id)
        {
            // Both the position and the id of the card are sent, so that a receiver whose hand
            // order has drifted can still find the card by its id.
            object[] content = new object[] { player, "" + siblingIndex, id }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(playCard, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void Pass(string player)
        {
            object[] content = new object[] { player }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(pass, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void ChangeColor(string color)
        {
            object[] content = new object[] { color }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(changeColor, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void PlussTwo(string player)
        {
            object[] content = new object[] { player }; // Array con información del evento
            // This is raised for All, so the sending client also applies the +2 through its own
            // handler.
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(plussTwo, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void PlussFour(string player)
        {
            // The colour panel opens only after four plussFourReady events, one from each client
            // including this one, because PlussFourReady is raised for All.
            viewWaiter = new ViewWaiter(4, () => 
            { 
                Manager._Instance<OnlineManager>().OpenChooseColorPanel(2);
            });
            object[] content = new object[] { player }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(plussFour, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
        public void PlussFourReady()
        {
            object[] content = new object[] { }; // Array con información del evento
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All }; // A quiénes les llega
            SendOptions sendOptions = new SendOptions { Reliability = false }; // Protocólo que se usará
            PhotonNetwork.RaiseEvent(plussFourReady, content, raiseEventOptions, sendOptions); // Activamos el Evento
        }
    }
}
