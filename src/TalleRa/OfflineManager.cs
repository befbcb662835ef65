using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Attributes;

namespace TalleRa
{
    /// <summary>
    ///  Ofrece las funciones necesarias para jugar al Uno en modo offline
    /// </summary>
    public class OfflineManager : Manager
    {
        [Title("Choose Color Panel")]
        [SerializeField] private ChooseColorPanel chooseColorPanel; 

        /*Abrir panel de seleccion de color*/
        public void OpenChooseColorPanel(int passTurnsAfterSelection)
        {
            // The number of turns to advance is stored on the panel, so they are applied only
            // after a colour has been confirmed.
            chooseColorPanel.turns = passTurnsAfterSelection;

            /*Si el turno es del jugador principal mostrar panel si no realiza una eleccion random*/
            if (turn == Turn.mainPlayer)
            {
                chooseColorPanel.gameObject.SetActive(true);
            }
            else
            {
                // Computer seats pick a colour at random, 0 to 3 inclusive, with no panel shown.
                chooseColorPanel.Confirm(UnityEngine.Random.Range(0, 4));
            }
        }

        protected override void Awake()
        {
            base.Awake();

            /*Hand OnchangeCount = Se utilizan delegados para realizar acciones (cuantas cartas hay, cambiar el text) cuando las manos cambian su cantidad de cartas*/

            mainPlayerHand.OnCountChange = delegate ()
            {
                UIManager.UpdateCards(0, mainPlayerHand.Count);
            };

            rightPlayerHand.OnCountChange = delegate ()
            {
                UIManager.UpdateCards(1, rightPlayerHand.Count);
            };

            topPlayerHand.OnCountChange = delegate ()
            {
                UIManager.UpdateCards(2, topPlayerHand.Count);
            };

            leftPlayerHand.OnCountChange = delegate ()
            {
                UIManager.UpdateCards(3, leftPlayerHand.Count);
            };
        }

        private void Start()
        {
            // The deck is shuffled before any dealing, because dealing always takes the first
            // child of the deck.
            DisarrayCards(); //Desordena las cartas del mazo del juego
            FModAudioManager.UnoIn(); //Iniciar sonidos necesarios de la escena
            StartCoroutine(StartCoroutine()); //Configuraciones de start

        }



        private void OnDisable()
        {
            FModAudioManager.UnoOut(); //Liberar sonidos la escena
        }


        /*Primeras configuraciones al iniciar la escena, reparte las cartas para todos los jugadores*/
        private IEnumerator StartCoroutine()
        {
            // This short wait gives the scene a moment before the deal animations start.
            yield return new WaitForSeconds(0.5f);
            // Only the main player's deal carries the callback that places the first field card.
            // The four deals run at the same time as separate coroutines.
            DealToMainPlayerHand(7, true, delegate () { StartCoroutine(SetTheFirstNumericCard()); });
            DealToRightPlayerHand(7, false);
            DealToTopPlayerHand(7, false);
            DealToLeftPlayerHand(7, false);
        }

        /*Desordena las cartas durante el juego de manera aleatoria*/
        private void DisarrayCards()
        {
            List<RectTransform> cards = deck.Cast<RectTransform>().ToList();
            for (int i = 0; i < cards.Count; i++)
            {
                // First every card is detached from the deck. The deck is then rebuilt by
                // reparenting the cards in random order, so the sibling order becomes the shuffled
                // order.
                cards[i].SetParent(cards[i].root);
            }

            int n = cards.Count;
            // The count is saved before the loop because the list shrinks each pass. For example,
            // with 3 cards the picks are drawn from 3, then 2, then 1 remaining.
            for (int i = 0; i < n; i++)
            {
                RectTransform card = cards[UnityEngine.Random.Range(0, cards.Count)];
                card.SetParent(deck);

                cards.Remove(card);
            }
        }

        #region "Repartir"

        /*
         Repartir cartas a los jugadores*/

        public void DealToMainPlayerHand(int n, bool flip, Action output = null)
        {
            // When the deck is empty, the played cards are recycled into it first, and the deal
            // starts only in that callback.
            if (deck.childCount > 0)
                StartCoroutine(DealCoroutine(mainPlayerHand, n, flip, output));
            else
                AddFieldCardsToDeck(delegate () { StartCoroutine(DealCoroutine(mainPlayerHand, n, flip, output)); });
        }

        public void DealToRightPlayerHand(int n, bool flip, Action output = null)
        {
            if (deck.childCount > 0)
                StartCoroutine(DealCoroutine(rightPlayerHand, n, flip, output));
            else
                AddFieldCardsToDeck(delegate () { StartCoroutine(DealCoroutine(rightPlayerHand, n, flip, output)); });
        }

        public void DealToTopPlayerHand(int n, bool flip, Action output = null)
        {
            if (deck.childCount > 0)
                StartCoroutine(DealCoroutine(topPlayerHand, n, flip, output));
            else
                AddFieldCardsToDeck(delegate () { StartCoroutine(DealCoroutine(topPlayerHand, n, flip, output)); });
        }

        public void DealToLeftPlayerHand(int n, bool flip, Action output = null)
        {
            if (deck.childCount > 0)
                StartCoroutine(DealCoroutine(leftPlayerHand, n, flip, output));
            else
                AddFieldCardsToDeck(delegate () { StartCoroutine(DealCoroutine(leftPlayerHand, n, flip, output)); });
        }

        private IEnumerator DealCoroutine(Hand hand, int n, bool flip, Action output = null)
        {
            for (int i = 0; i < n; i++)
            {
                // This always draws from the top of the deck, child 0. If the deck runs out partway,
                // the played cards are recycled into it before drawing.
                if (deck.childCount == 0)
                    yield return StartCoroutine(AddFieldCardsToDeckCoroutine(delegate () { }));
                if (deck.childCount == 0)
                    break;
                Card card = deck.GetChild(0).gameObject.GetComponent<Card>();
                card._Rect.SetParent(card._Rect.root);

                hand.AddCard(card, null, flip);

                // Each card waits for the hand's own draw time, so the output callback fires only
                // after the last card has arrived.
                yield return new WaitForSeconds(hand._GetCardTime);
            }

            output?.Invoke();
        }

        #endregion

        #region "Setear primera carta de field"

        private void AddFieldCardsToDeck(Action output)
        {
            StartCoroutine(AddFieldCardsToDeckCoroutine(output));
        }

        private IEnumerator AddFieldCardsToDeckCoroutine(Action output)
        {
            // The count is taken once, and child 0 is taken each time because moving a card out of
            // the field shifts the rest down. The top card, the last child, stays on the field.
            int fieldCards = field.childCount;
            for (int i = 0; i < fieldCards - 1; i++)
            {
                Card card = field.GetChild(0).gameObject.GetComponent<Card>();
                card._Rect.SetParent(deck, true);
                card.LocalMove(Vector3.zero, 0.025f);
                card.LocalRotate(new Vector3(45f, 180f, 0f), 0.025f);
                card.LocalScale(Vector3.one, 0.025f);

                yield return new WaitForSeconds(0.025f);

                if (card is SpecialCard)
                {
                    // Wild and plus-four cards lose the colour chosen for them, going back to
                    // black, and the first active child is hidden so they can be chosen again.
                    if ((((SpecialCard)card).special == SpecialCard.Special.changeColor) || (((SpecialCard)card).special == SpecialCard.Special.plussFour))
                    {
                        card.color = Card.Color.black;

                        for (int j = 0; j < card._Rect.childCount; j++)
                        {
                            GameObject obj = card._Rect.GetChild(j).gameObject;
                            if (obj.activeSelf)
                            {
                                obj.SetActive(false);
                                break;
                            }
                        }
                    }
                }

                // Recycled cards stay inactive inside the deck until they are dealt or placed
                // again.
                card.gameObject.SetActive(false);
            }

            // The recycled cards are reshuffled before the waiting deal runs.
            DisarrayCards();

            output.Invoke();
        }

        private IEnumerator SetTheFirstNumericCard()
        {
            Card card = null;            
            // This takes the first numeric card from the top of the deck, so the opening card is
            // never a special card.
            for (int i = 0; i < deck.childCount; i++)
            {
                card = deck.GetChild(i).gameObject.GetComponent<Card>();

                if (card is NumericCard)
                    break;
            }

            // Configuracion carta
            card._Rect.SetParent(field, true);
            // The card is set to the same 308 by 512 size used for played cards on the field.
            card._Rect.sizeDelta = new Vector2(308f, 512f);
            card.gameObject.SetActive(true);

            //Desordenarla

            Vector3 initialLocalPosition = card._Rect.localPosition;
            Vector3 finalLocalPosition = Vector3.zero;

            Vector3 initialLocalEulerAngles = card._Rect.localEulerAngles;
            Vector3 finalLocalEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-10f, 10f));

            float t = Time.time;

            // The position and tilt are interpolated over 0.5 s. The final values are set again
            // after the loop because the last frame can stop short of 1.
            while (Time.time <= t + 0.5f)
            {
                card._Rect.localPosition = initialLocalPosition + (finalLocalPosition - initialLocalPosition) * ((Time.time - t) / 0.5f);
                card._Rect.localEulerAngles = initialLocalEulerAngles + (finalLocalEulerAngles - initialLocalEulerAngles) * ((Time.time - t) / 0.5f);
                yield return null;
            }

            card._Rect.localPosition = finalLocalPosition;
            card._Rect.localEulerAngles = finalLocalEulerAngles;

            // The starting turn is chosen only after the first card is on the field, so the first
            // player always has a top card to match.
            DecideTurn();
        }

        #endregion

        #region "Quien comienza la ronda"

        public void DecideTurn()
        {
            // A random starting seat, 0 to 3 inclusive.
            turn = (Turn)UnityEngine.Random.Range(0, 4);
            UIManager.ChangeTurn((int)turn);

            if (turn == Turn.mainPlayer)
            {
                if (!mainPlayerHand.CanPlay())
                {
                    this.UIManager.passBtn.gameObject.SetActive(true);
                }
            }

            // The state is set before any AI is scheduled, so later AdvanceTurn calls pass their
            // guard.
            gameState = GameState.unfinished;

            if (turn != Turn.mainPlayer)
            {
                float seconds = UnityEngine.Random.Range(1f, 3f);

                UIManager.Await((int)turn, seconds);

                Invoke("AI", seconds);
            }
        }
        #endregion

        #region "IA"

        /*La ia de la partida, el feature a seguir es obtener todas las posibles cartas que se puedan jugar que se encuentre en la mano del jugador en la derecha
         y si las hay escoje una al azar para tirarla al campo de juego. De lo contrario si no hay cartas que se puedan tirar entonces robara una carta
         o tendra que pasar su turno*/
        public override void AI()
        {
            switch (turn)
            {
                case Turn.rightPlayer:
                    {
                        List<Card> playableCards = rightPlayerHand.GetPlayableCards(); //Obtenemos las cartas que se puedan tirar

                        if (playableCards.Count > 0) //Si hay cartas escoje una al azar y la registra
                        {
                            // The computer seat plays a random card from its legal options, with
                            // no further strategy.
                            Card card = playableCards[UnityEngine.Random.Range(0, playableCards.Count)];

                            // The index is read before removal, so a rejected Play can return the
                            // card to the same slot.
                            int siblingIndex = card._Rect.GetSiblingIndex();
                            rightPlayerHand.RemoveCard(card, false);

                            StartCoroutine(AICoroutine(card, delegate () { card.Play(rightPlayerHand, siblingIndex, card.id); }));
                        }
                        else //Si no hay cartas que jugar entonces roba una carta
                        {
                            // With no playable card, the seat draws one and then passes. The turn
                            // advances only after the draw has finished.
                            DealToRightPlayerHand(1, false, delegate () { AdvanceTurn(); });
                        }
                        break;
                    }
                case Turn.topPlayer:
                    {
                        List<Card> playableCards = topPlayerHand.GetPlayableCards();

                        if (playableCards.Count > 0)
                        {
                            Card card = playableCards[UnityEngine.Random.Range(0, playableCards.Count)];

                            int siblingIndex = card._Rect.GetSiblingIndex();
                            topPlayerHand.RemoveCard(card, false);

                            StartCoroutine(AICoroutine(card, delegate () { card.Play(topPlayerHand, siblingIndex, card.id); }));
                        }
                        else
                        {
                            DealToTopPlayerHand(1, false, delegate () { AdvanceTurn(); });
                        }
                        break;
                    }
                case Turn.leftPlayer:
                    {
                        List<Card> playableCards = leftPlayerHand.GetPlayableCards();

                        if (playableCards.Count > 0)
                        {
                            Card card = playableCards[UnityEngine.Random.Range(0, playableCards.Count)];

                            int siblingIndex = card._Rect.GetSiblingIndex();
                            leftPlayerHand.RemoveCard(card, false);

                            StartCoroutine(AICoroutine(card, delegate () { card.Play(leftPlayerHand, siblingIndex, card.id); }));
                        }
                        else
                        {
                            DealToLeftPlayerHand(1, false, delegate () { AdvanceTurn(); });
                        }
                        break;
                    }
            }
        }

        private IEnumerator AICoroutine(Card card, Action output)
        {
            // The card moves into the field while keeping its world position, then animates from
            // there to the centre.
            card._Rect.SetParent(field, true);
            card.LocalMove(Vector3.zero, 0.5f);
            card.LocalRotate(
                card._Rect.localEulerAngles,
                new Vector3(0f, 0f, UnityEngine.Random.Range(-10f, 10f)),
                0.5f
            );
            card.LocalScale(new Vector3(0.6666665f, 0.7272727f, 0.7272725f), 0.5f);

            Vector2 initialSizeDelta = card._Rect.sizeDelta;
            // This grows the card to the 308 by 512 size that cards on the field use.
            Vector2 finalSizeDelta = new Vector2(308f, 512f);

            float t = Time.time;

            while (Time.time <= t + 0.5f)
            {
                card._Rect.sizeDelta = initialSizeDelta + (finalSizeDelta - initialSizeDelta) * ((Time.time - t) / 0.5f);
                yield return null;
            }

            // Play runs only after the move animation, so the rules check happens with the card
            // already on the field.
            output.Invoke();
        }
        #endregion
    }
}
