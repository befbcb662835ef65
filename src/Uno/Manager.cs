/*
 * Runs a four-seat card game over a networked room, and other scripts reach it through one static
 * instance. Run shuffles the deck's card names and passes the order to the view, then chains
 * dealing, the first field card and the choice of who starts through callbacks. Setting the turn
 * lights up the seat whose turn it is and calls CanPlay. CanPlay either has the master client play
 * a card for a seat with no matching room player, or deals one card and checks again. NextTurn
 * moves the turn by the play direction and wraps it around the four seats.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using Attributes;
using System;

namespace Uno
{
    public class Manager : MonoBehaviour
    {
        #region Input Data Variables
        /// <summary>
        /// Direction of play: NextTurn adds n to the seat index for right and subtracts n for left.
        /// </summary>
        public enum Sense
        {
            right, left
        }
        #endregion

        // Instance
        public static Manager instance;

        // Methods Input Variables
        [Foldout("Information/Sense")][SerializeField] Sense sense;

        /// <summary>
        /// Direction indicators; the _sense setter shows only the one that matches the current
        /// direction.
        /// </summary>
        [Foldout("Information/Sense")][SerializeField] GameObject right;
        [Foldout("Information/Sense")][SerializeField] GameObject left;

        /// <summary>
        /// The deck's child objects are the cards, and child 0 is always the next card dealt.
        /// </summary>
        [Foldout("Information")][SerializeField] RectTransform deck;

        [Foldout("Information/Players")][SerializeField] Player bottomPlayer; public Player _bottomPlayer { get => bottomPlayer; }
        [Foldout("Information/Players")][SerializeField] Player rightPlayer; public Player _rightPlayer { get => rightPlayer; }
        [Foldout("Information/Players")][SerializeField] Player topPlayer; public Player _topPlayer { get => topPlayer; }
        [Foldout("Information/Players")][SerializeField] Player leftPlayer; public Player _leftPlayer { get => leftPlayer; }

        [Foldout("Information")][SerializeField] RectTransform field; public RectTransform _field { get => field; }

        [Foldout("Information/Uno")][SerializeField] RectTransform unoImg = null; public RectTransform _unoImg { get => unoImg; }
        [Foldout("Information/Uno")][SerializeField] AnimationCurve unoCurve; public AnimationCurve _unoCurve { get => unoCurve; }

        [Foldout("Information/Game Over")][SerializeField] RectTransform gameOverImg = null;
        [Foldout("Information/Game Over")][SerializeField] GameObject winRobot = null;
        [Foldout("Information/Game Over")][SerializeField] GameObject loseRobot = null;
        [Foldout("Information/Game Over")][SerializeField] TMP_Text gameOverTxt = null;


        [Foldout("Components")][SerializeField] View view; public View _view { get => view; }
        [Foldout("Components")][SerializeField] ChooseColorPanel chooseColorPanel; public ChooseColorPanel _chooseColorPanel { get => chooseColorPanel; }

        // Methods Properties
        public bool _isRunning { get; set; }

        /// <summary>
        /// Only this setter keeps the two indicators in step; writing the field directly leaves
        /// them showing the old direction.
        /// </summary>
        public Sense _sense { get => sense; set
            {
                sense = value;

                right.SetActive(sense == Sense.right);
                left.SetActive(sense == Sense.left);
            } }

        public RectTransform _deck { get => deck; }

        public Player _currentPlayer { get; set; }

        Player.Position turn;
        /// <summary>
        /// Every seat whose position equals the new turn plays a sound, is highlighted, becomes
        /// _currentPlayer and gets a CanPlay check; every other seat is dimmed. The bottom seat
        /// gets its own sound. Seats are checked in the order bottom, right, top, left.
        /// </summary>
        public Player.Position _turn { get => turn; set
            {
                turn = value;

                // Bottom Turn
                if (bottomPlayer.position == turn)
                {
                    FModHandler.Play("event:/MiniGameUno/OwnTurn");

                    _currentPlayer = _bottomPlayer;
                   bottomPlayer._turnImg.color = new Color(255 / 255f, 255 / 255f, 150 / 255f);

                    CanPlay(_bottomPlayer._hand);
                }
                else bottomPlayer._turnImg.color = new Color(50 / 255f, 50 / 255f, 50 / 255f);

                //Right Turn
                if (rightPlayer.position == turn)
                {
                    FModHandler.Play("event:/MiniGameUno/ChangeTurn");

                    _currentPlayer = _rightPlayer;
                    rightPlayer._turnImg.color = new Color(255 / 255f, 255 / 255f, 150 / 255f);

                    CanPlay(_rightPlayer._hand);
                }
                else rightPlayer._turnImg.color = new Color(50 / 255f, 50 / 255f, 50 / 255f);

                // Top Turn
                if (topPlayer.position == turn)
                {
                    FModHandler.Play("event:/MiniGameUno/ChangeTurn");

                    _currentPlayer = _topPlayer;
                    topPlayer._turnImg.color = new Color(255 / 255f, 255 / 255f, 150 / 255f);

                    CanPlay(_topPlayer._hand);
                }
                else topPlayer._turnImg.color = new Color(50 / 255f, 50 / 255f, 50 / 255f);

                // Left Turn
                if (leftPlayer.position == turn)
                {
                    FModHandler.Play("event:/MiniGameUno/ChangeTurn");

                    _currentPlayer = _leftPlayer;
                    leftPlayer._turnImg.color = new Color(255 / 255f, 255 / 255f, 150 / 255f);

                    CanPlay(_leftPlayer._hand);
                }
                else leftPlayer._turnImg.color = new Color(50 / 255f, 50 / 255f, 50 / 255f);
            }
        }

        #region Mono
        /// <summary>
        /// The static instance is set here, so cards and seats that read Manager.instance depend on
        /// this running first.
        /// </summary>
        void Awake()
        {
            instance = this;
            FModAudioManager.UnoIn();
        }
        #endregion

        // Public Methods
        #region Run
        public void Run()
        {
            view.SetPlayers(() =>
            {
                // Get All Deck Childs
                List<object> deckChildsName = new List<object>();
                for (int i = 0; i < deck.childCount; i++)
                {
                    deckChildsName.Add(deck.GetChild(i).gameObject.name);
                }

                // Disarrayed List
                List<object> disarrayedDeckChildsName = new List<object>();
                // Fisher–Yates-style shuffle: each pass takes a random remaining name and removes
                // it, so every name appears exactly once. For example, with [A,B,C] and pos 1, B
                // is taken and [A,C] is left. The loop bound stays fixed because the deck itself
                // is not changed here.
                for (int i = 0; i < deck.childCount; i++)
                {
                    // The integer overload's upper bound is exclusive, so pos is a valid index
                    // from 0 to Count-1.
                    int pos = UnityEngine.Random.Range(0, deckChildsName.Count);

                    disarrayedDeckChildsName.Add(deckChildsName[pos]);
                    deckChildsName.RemoveAt(pos);
                }

                // Change Deck Order
                view.SendDisarrayedDeck(disarrayedDeckChildsName.ToArray(), () =>
                {
                    // Deal Cards
                    view.DealToAllPlayers(() =>
                    {
                        // Set First Numeric Card
                        view.SetTheFirstNumericCard(() =>
                        {
                            // Who Start
                            view.ChoiceFirstPlayer();
                        });
                    });
                });
            });
        } 
        #endregion

        #region Deal
        /// <summary>
        /// Deals at once only if the deck holds strictly more than n cards. With exactly n or
        /// fewer, the view first returns the field cards to the deck and dealing starts in its
        /// callback.
        /// </summary>
        public void Deal(Hand hand, int n, bool flip, Action output = null)
        {
            // if exists enough cards in the deck
            if (deck.childCount > n)
                StartCoroutine(DealCoroutine(hand, n, flip, output));
            else
                view.AddFieldCardsToDeck(() =>
                {
                    StartCoroutine(DealCoroutine(hand, n, flip, output));
                });
        } 

        /// <summary>
        /// Reparenting each card away from the deck removes it from the deck's children, so the
        /// next GetChild(0) returns a new card. The coroutine waits hand._getCardTime after each
        /// card.
        /// </summary>
        IEnumerator DealCoroutine(Hand hand, int n, bool flip, Action output = null)
        {
            for (int i = 0; i < n; i++)
            {
                // Gets First Child of the Deck
                Card card = deck.GetChild(0).gameObject.GetComponent<Card>();

                // Card's Parent Change
                card._rect.SetParent(card._rect.root);

                // Card Added
                hand.AddCard(card, flip: flip);

                // Wait
                yield return new WaitForSeconds(hand._getCardTime);
            }

            // Runs only after the last card's wait has finished.
            output?.Invoke();
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Worked examples: from left (3) going right with n=1, 3+1=4, then 4-4=0, which is bottom.
        /// From bottom (0) going left with n=2, 0-2=-2, then 4-2=2, which is top. Only one wrap is
        /// applied, so the result stays in 0..3 for n from 0 to 4.
        /// </summary>
        public void NextTurn(int n)
        {
            int pos = (int)turn + (sense == Sense.right ? 1 : -1) * n;

            if (pos > 3)
                pos -= 4;
            
            if (pos < 0)
            {
                var posInt = pos;
                pos = 4 + posInt;
            }

            // Assigning through the property, not the field, triggers the highlight and the
            // CanPlay check for the new seat.
            _turn = (Player.Position)pos;
        }

        /// <summary>
        /// Seats count as bots when no room player's NickName equals the label of the seat whose
        /// turn it is. For a bot, the master client plays the first playable card in hand order. A
        /// human seat is left to act on its own. If nothing is playable, the uno mark is cleared
        /// and one card is dealt, face-up only for the bottom seat. Then the check repeats, so
        /// cards keep being drawn until one can be played.
        /// </summary>
        public void CanPlay(Hand hand)
        {
            if (hand.CanPlay())
            {
                string nickName = "";
                if (bottomPlayer.position == turn)
                {
                    nickName = bottomPlayer._nickName.text;
                }
                else if (rightPlayer.position == turn)
                {
                    nickName = rightPlayer._nickName.text;
                }
                else if (topPlayer.position == turn)
                {
                    nickName = topPlayer._nickName.text;
                }
                else
                {
                    nickName = leftPlayer._nickName.text;
                }

                bool people = false;

                foreach (KeyValuePair<int,Photon.Realtime.Player> element in PhotonNetwork.CurrentRoom.Players)
                {
                    if (nickName == element.Value.NickName)
                    {
                        people = true;
                        break;
                    }
                }

                // Only the master client starts bot plays, so a bot move is sent by a single
                // client.
                if (!people && PhotonNetwork.IsMasterClient)
                {
                    for (int i = 0; i < hand.Count; i++)
                    {
                        // Gets Card Component
                        Card card = hand._rect.GetChild(i).gameObject.GetComponent<Card>();

                        // if the card can be played
                        if (card.CanBePlayed())
                        {
                            StartCoroutine(BotPlayCoroutine(card));
                            break;
                        }
                    }
                }
            }
            else
            {
                // If a player have one card
                if (_currentPlayer.IsInUno())
                {
                    _currentPlayer.DeactiveUno();
                }

                // If the current player dont have an availible card
                Deal(hand, 1, bottomPlayer.position == turn, () =>
                {
                    CanPlay(hand);
                });
            }
        }

        IEnumerator BotPlayCoroutine(Card card)
        {
            // Random.Range with float arguments returns a delay of 5 to 8 seconds before the bot
            // acts.
            yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 8f));

            if (card.color == Card.Color.black)
            {
                // Black cards get a random color index from 0 to 3, because the integer maximum of
                // 4 is exclusive. The play is sent to All, so the master client applies it too.
                view.PlayCard(card.id, UnityEngine.Random.Range(0,4), Photon.Realtime.ReceiverGroup.All);
            }
            else
            {
                view.PlayCard(card.id, null, Photon.Realtime.ReceiverGroup.All);
            }
        }
        #endregion

        #region Game Over
        /// <summary>
        /// Both outcomes show the same panel and text field; they differ in which robot is shown
        /// and in the value (1 for a win, 2 for a loss) set on the music event's parameter.
        /// </summary>
        public void GameOver(bool win)
        {
            if (win)
            {
                gameOverImg.gameObject.SetActive(true);
                winRobot.SetActive(true);

                gameOverTxt.text = "Felicitaciones, has ganado.";

                FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Resultado", 1);
            }
            else
            {
                gameOverImg.gameObject.SetActive(true);
                loseRobot.SetActive(true);

                gameOverTxt.text = "Ya que!";

                FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Resultado", 2);
            }
        }
        #endregion
    }
}
