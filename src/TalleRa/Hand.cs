using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Attributes;
using System;

namespace TalleRa
{
    /// <summary>
    /// Contiene la lógica para sostener cartas dentro del juego "TalleRa"
    /// </summary>
    public class Hand : MonoBehaviour
    {
        [SerializeField] private float getCardTime = 1f;
        [Title("Information")]
        [SerializeField] private bool invert;

        [SerializeField] private AnimationCurve distributionCurve;

        public System.Action OnCountChange = default;

        /// <summary>
        /// Acceso a la variable serializada "getCardTime"
        /// </summary>
        public float _GetCardTime => getCardTime;

        /// <summary>
        /// Referencia al objeto <see cref="RectTransform"/>
        /// de la "Hand".
        /// </summary>
        private RectTransform rect;

        /// <summary>
        /// Devuelve la cantida de cartas en la "Hand".
        /// </summary>
        public int Count => rect.childCount;

        /// <summary>
        /// Devuelve el tamaño de la "Hand".
        /// </summary>
        public Vector2 size => rect.sizeDelta;

        /// <summary>
        /// Inicializa las variables del componente.
        /// </summary>
        void Awake()
        {
            rect = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Determina si la Hand actual ejecutada cuenta con
        /// las que el jugador pueda usar en su turno.
        /// </summary>
        /// <returns> Disponibilidad de jugar al menos una carta. </returns>
        public bool CanPlay()
        {
            for (int i = 0; i < rect.childCount; i++)
            {
                Card card = rect.GetChild(i).gameObject.GetComponent<Card>();
                if (card is NumericCard)
                {
                    Card e = Manager.instance._Field.GetChild(Manager.instance._Field.childCount - 1).gameObject.GetComponent<Card>();
                    if (e is NumericCard)
                    {
                        if (card.color == e.color || ((NumericCard)card).number == ((NumericCard)e).number)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (card.color == e.color)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (card.color == Card.Color.black)
                    {
                        return true;
                    }

                    Card e = Manager.instance._Field.GetChild(Manager.instance._Field.childCount - 1).gameObject.GetComponent<Card>();
                    if (e is NumericCard)
                    {
                        if (card.color == e.color)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (card.color == e.color || ((SpecialCard)card).special == ((SpecialCard)e).special)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Obtiene la carta en la posición solicitada.
        /// </summary>
        /// <param name="siblingIndex"> Posición solicitada. </param>
        /// <returns> Carta en la posición solicitada. </returns>
        public Card GetCardAt(int siblingIndex)
        {
            return rect.GetChild(siblingIndex).gameObject.GetComponent<Card>();
        }

        /// <summary>
        /// Obtiene una lista con las cartas que se pueden jugar.
        /// </summary>
        /// <returns> Lista con las cartas que se pueden jugar. </returns>
        public List<Card> GetPlayableCards()
        {
            List<Card> cards = new List<Card>();
            for (int i = 0; i < rect.childCount; i++)
            {
                Card card = rect.GetChild(i).gameObject.GetComponent<Card>();
                if (card is NumericCard)
                {
                    Card e = Manager.instance._Field.GetChild(Manager.instance._Field.childCount - 1).gameObject.GetComponent<Card>();
                    if (e is NumericCard)
                    {
                        if (card.color == e.color || ((NumericCard)card).number == ((NumericCard)e).number)
                        {
                            cards.Add(card);
                        }
                    }
                    else
                    {
                        if (card.color == e.color)
                        {
                            cards.Add(card);
                        }
                    }
                }
                else
                {
                    if (card.color == Card.Color.black)
                    {
                        cards.Add(card);
                        continue;
                    }

                    Card e = Manager.instance._Field.GetChild(Manager.instance._Field.childCount - 1).gameObject.GetComponent<Card>();

                    if (e is NumericCard)
                    {
                        if (card.color == e.color)
                        {
                            cards.Add(card);
                        }
                    }
                    else
                    {
                        if (card.color == e.color || ((SpecialCard)card).special == ((SpecialCard)e).special)
                        {
                            cards.Add(card);
                        }
                    }
                }
            }


            return cards;
        }

        /// <summary>
        /// Se encarga de añadir una carta a la Hand.
        /// </summary>
        /// <param name="card"> La carta a añadir. </param>
        /// <param name="siblingIndex"> Posición de la carta. </param>
        /// <param name="flip"> Se le da la vuelta visualmente a la carta. </param>
        /// <param name="include"> Si ya se ha añadido la carta a la Hand. </param>
        /// <param name="repositionTime"> Duración en segundos de la operación. </param>
        public void AddCard(Card card, int? siblingIndex = null, bool flip = false, bool include = true, float? repositionTime = null)
        {
            if (!card.gameObject.activeSelf)
                card.gameObject.SetActive(true);

            if (card._Rect.parent != rect)
            {
                card._Rect.SetParent(rect, true);
            }

            if (siblingIndex != null)
            {
                card._Rect.SetSiblingIndex(siblingIndex.Value);
            }

            // A hand lays out up to seven card widths across its own width.
            float cardWidth = rect.sizeDelta.x / 7f;

            card._Rect.sizeDelta = new Vector2(cardWidth, card._Rect.sizeDelta.y);

            if (!flip)
            {
                // Face-down cards get one extra card width and one less in height, giving them a
                // different shape from face-up ones.
                card._Rect.sizeDelta += new Vector2(cardWidth, -cardWidth);
            }

            if (include)
            {
                card._Rect.localScale = Vector3.one;
            }

            RepositionCards(card, flip, include, repositionTime);

            FModHandler.Play("event:/MiniGameUno/GrabCard");
        }

        /// <summary>
        /// Se encarga de remover una carta de la Hand.
        /// </summary>
        /// <param name="card"> Carta a remover. </param>
        /// <param name="flip"> Se le da la vuelta visualmente a la carta. </param>
        /// <param name="repositionTime"> Duración en segundos de la operación. </param>
        /// <returns> Posición de la carta antes de ser removida. </returns>
        public int RemoveCard(Card card, bool flip = false, float? repositionTime = null)
        {
            int siblingIndex = card._Rect.GetSiblingIndex();
            // The card moves to the canvas root while keeping its world position, so it leaves the
            // hand without jumping.
            card._Rect.SetParent(card._Rect.root, true);
            RepositionCards(card, flip, true, repositionTime);

            FModHandler.Play("event:/MiniGameUno/DropCard");

            return siblingIndex;
        }

        /// <summary>
        /// Distribuye las cartas en la Hand actual.
        /// </summary>
        /// <param name="card"> Carta en particular a distribuir. </param>
        /// <param name="flip"> Se le da la vuelta visualmente a la carta. </param>
        /// <param name="include"> Si ya se ha añadido la carta a la Hand. </param>
        /// <param name="repositionTime"> Duración en segundos de la operación. </param>
        public void RepositionCards(Card card, bool flip = false, bool include = true, float? repositionTime = null)
        {
            if (repositionTime == null)
                repositionTime = getCardTime;

            float cardWidth = rect.sizeDelta.x / 7f;
            // For 3 cards in a 700-wide hand (width 100): -50*3+50 = -100, so cards begin left of
            // centre by that amount; invert mirrors this.
            float initialX = ((invert == true ? 1f : -1f) * cardWidth / 2f) * (rect.childCount < 7 ? rect.childCount : 7) + (invert == true ? -cardWidth / 2f : cardWidth / 2f);
            // Under seven cards the spacing stays fixed at a seventh of the width; beyond that
            // cards overlap to fit. With 700 width and 10 cards: 600/9 ≈ 66.7.
            float offset = (rect.sizeDelta.x - cardWidth) / (rect.childCount < 7 ? 6f : rect.childCount - 1f);
            int skipIndex = card._Rect.GetSiblingIndex();
            for (int i = 0; i < rect.childCount; i++)
            {
                // With include false the given card is skipped so it is not moved into the layout.
                if (include || i != skipIndex)
                {
                    card = rect.GetChild(i).gameObject.GetComponent<Card>();
                    // The curve is sampled from 0 at both ends to 100 in the middle, giving an
                    // arched fan; a single card sits at height 0.
                    Vector3 position = new Vector3(initialX + (invert == true ? -offset * i : offset * i), rect.childCount > 1 ? distributionCurve.Evaluate((-Mathf.Abs(i * (-200f / (rect.childCount - 1f)) + 100f)) + 100f) : 0f, card._Rect.position.z);
                    if (position != card._Rect.localPosition)
                        card.LocalMove(position, repositionTime.Value);

                    if (flip)
                    {
                        if (card._Rect.localEulerAngles.y != 0f)
                            card.Flip(repositionTime.Value);
                    }
                    else
                    {
                        Vector3 initialRotation = card._Rect.localEulerAngles;
                        if (initialRotation.z > 180f)
                        {
                            // Angles above 180 are made negative so interpolation moves toward the
                            // fan angle the short way.
                            initialRotation = new Vector3(initialRotation.x, initialRotation.y, initialRotation.z - 360f);
                        }

                        // The fan spreads 60/7 degrees per card, capped at 30, centred on zero;
                        // e.g. 3 cards span about 25.7 degrees, from -12.9 to +12.9.
                        Vector3 rotation = new Vector3(0f, card._Rect.localEulerAngles.y, rect.childCount > 1 ? i * ((invert == true ? -Mathf.Clamp(60f / 7f * rect.childCount, -30f, 30f) : Mathf.Clamp(60f / 7f * rect.childCount, -30f, 30f)) / (rect.childCount - 1f)) + (invert == true ? Mathf.Clamp(60f / 7f * rect.childCount, -30f, 30f) / 2 : -Mathf.Clamp(60f / 7f * rect.childCount, -30f, 30f) / 2) : 0f);
                        if (rotation != card._Rect.localEulerAngles)
                            card.LocalRotate(initialRotation, rotation, repositionTime.Value);
                    }
                }
            }
            // Fires on every relayout, including ones where the count did not change.
            OnCountChange?.Invoke();
        }
    }
}
