/*
 * Lays out one player's cards as the children of a RectTransform in a fanned, curved row, and
 * highlights the card under the mouse. AddCard and RemoveCard reparent a card, change a numeric
 * counter label by one and then call RepositionCards, which recomputes every child's target
 * position and tilt and starts its animation. Update runs the hover effect only while
 * Manager.instance reports the game running, on the bottom player's turn, for the object tagged
 * "Bottom Player Hand" and while no card is dragged. CanPlay compares the held cards against the
 * last child of the shared field.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Attributes;

namespace Uno
{
    public class Hand : MonoBehaviour
    {
        #region Informacion del jugador
        [Foldout("Information")]
        [SerializeField] private bool invert;
        [Foldout("Information")]
        [SerializeField] private float getCardTime = 1;    //Tiempo que se demorara en agregar una carta a la mano
        [Foldout("Information")]
        [SerializeField] private AnimationCurve distributionCurve;  //Curva de distribucion de las cartas en la mano del jugador
        #endregion

        #region Componentes
        private RectTransform rect;
        [Foldout("Components")]
        [SerializeField] private TMP_Text countTxt;
        #endregion

        #region Propiedades
        public float _getCardTime => getCardTime;
        /// <summary>
        /// Every child counts as a card; the loops below call GetComponent&lt;Card&gt; on each one.
        /// </summary>
        public int Count => rect.childCount;
        public RectTransform _rect => rect;
        public Vector2 size => rect.sizeDelta;
        #endregion

        private void Awake()
        {
            rect = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Verifica si el cursor esta encima de alguna carta. De ser asi, la carta
        /// se pone encima de las demas, se resalta y se agranda.
        /// </summary>
        private void Update()
        {
            if (Manager.instance._isRunning && Manager.instance._bottomPlayer.position == Manager.instance._turn && gameObject.tag == "Bottom Player Hand" && !Card.drag)
            {
                Vector2 localPoint;

                // Maps the mouse into the hand's local space, where the cards' localPosition
                // values live, using the camera of the nearest parent Canvas.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Input.mousePosition, GetComponentInParent<Canvas>().worldCamera, out localPoint);
                // Cards overlap, so each card but the last is hovered only from its own left edge
                // to the next card's left edge. Example: a 200-wide card at x = -100 followed by
                // one at x = 0 gets the range [-200, -100). The y test uses the hand's rect, not
                // the card's.
                for (int i = 0; i < Count; i++)
                {
                    Card _card = rect.GetChild(i).gameObject.GetComponent<Card>();
                    if (i < Count - 1)
                    {
                        Card _nextCard = rect.GetChild(i + 1).gameObject.GetComponent<Card>();
                        if (localPoint.x >= _card._rect.localPosition.x - _card._rect.sizeDelta.x / 2 && localPoint.x < _nextCard._rect.localPosition.x - _nextCard._rect.sizeDelta.x / 2 && localPoint.y >= rect.rect.yMin && localPoint.y <= rect.rect.yMax)
                        {
                            // The added Canvas, with overrideSorting and sortingOrder 1, draws the
                            // card above its siblings, and the GraphicRaycaster lets it still take
                            // pointer events; its presence also marks the card as highlighted.
                            if (_card.gameObject.GetComponent<Canvas>() == null)
                            {
                                Canvas hoverCanvas = _card.gameObject.AddComponent<Canvas>();
                                hoverCanvas.overrideSorting = true;
                                hoverCanvas.sortingOrder = 1;
                                hoverCanvas.additionalShaderChannels = AdditionalCanvasShaderChannels.Normal;

                                _card.gameObject.AddComponent<GraphicRaycaster>();
                            }

                            // Each colour sets its own doubled emission tint on the mask material
                            // and shows the mask; any other colour leaves the mask unchanged.
                            switch (_card.color)
                            {
                                case Card.Color.blue:
                                    _card._maskImg.material.SetColor("_EmissionColor", new Color(0f, 180f / 255f, 190f / 255f) * 2f);
                                    _card._maskImg.gameObject.SetActive(true);
                                    break;
                                case Card.Color.purple:
                                    _card._maskImg.material.SetColor("_EmissionColor", new Color(180f / 255f, 0f, 190f / 255f) * 2f);
                                    _card._maskImg.gameObject.SetActive(true);
                                    break;
                                case Card.Color.red:
                                    _card._maskImg.material.SetColor("_EmissionColor", new Color(255f / 255f, 38f / 255f, 0f) * 2f);
                                    _card._maskImg.gameObject.SetActive(true);
                                    break;
                                case Card.Color.yellow:
                                    _card._maskImg.material.SetColor("_EmissionColor", new Color(171f / 255f, 154f / 255f, 77f / 255f) * 2f);
                                    _card._maskImg.gameObject.SetActive(true);
                                    break;
                                case Card.Color.black:
                                    _card._maskImg.material.SetColor("_EmissionColor", new Color(143f / 255f, 66f / 255f, 191f / 255f) * 2f);
                                    _card._maskImg.gameObject.SetActive(true);
                                    break;
                                default:
                                    break;
                            }

                            if (_card._rect.localScale != new Vector3(1.75f, 1.75f, 1.75f))
                            {
                                _card._rect.localScale = new Vector3(1.75f, 1.75f, 1.75f);
                            }
                        }
                        else
                        {
                            // Only a card still carrying the hover Canvas is reset, so cards that
                            // were never highlighted keep their scale.
                            Canvas _cardCanvas = _card.gameObject.GetComponent<Canvas>();
                            if (_cardCanvas != null)
                            {
                                // The GraphicRaycaster goes first because it requires the Canvas;
                                // DestroyImmediate makes the next GetComponent<Canvas> check see
                                // the card as unhighlighted.
                                DestroyImmediate(_card.gameObject.GetComponent<GraphicRaycaster>());
                                DestroyImmediate(_cardCanvas);

                                _card._maskImg.gameObject.SetActive(false);

                                _card._rect.localScale = new Vector3(1, 0.9152542f, 0.9152542f);
                            }
                        }
                    }
                    else
                    {
                        // The last card is not covered by a neighbour, so its range is its full
                        // width, edges included.
                        if (localPoint.x >= _card._rect.localPosition.x - _card._rect.sizeDelta.x / 2 && localPoint.x <= _card._rect.localPosition.x + _card._rect.sizeDelta.x / 2 && localPoint.y >= rect.rect.yMin && localPoint.y <= rect.rect.yMax)
                        {
                            if (_card.gameObject.GetComponent<Canvas>() == null)
                            {
                                Canvas hoverCanvas = _card.gameObject.AddComponent<Canvas>();
                                hoverCanvas.overrideSorting = true;
                                hoverCanvas.sortingOrder = 1;
                                hoverCanvas.additionalShaderChannels = AdditionalCanvasShaderChannels.Normal;

                                _card.gameObject.AddComponent<GraphicRaycaster>();
                            }

                            switch (_card.color)
                            {
                                case Card.Color.blue:
                                    _card._maskImg.material.SetColor("_EmissionColor", new Color(0f, 180f / 255f, 190f / 255f) * 2f);
                                    _card._maskImg.gameObject.SetActive(true);
                                    break;
                                case Card.Color.purple:
                                    _card._maskImg.material.SetColor("_EmissionColor", new Color(180f / 255f, 0f, 190f / 255f) * 2f);
                                    _card._maskImg.gameObject.SetActive(true);
                                    break;
                                case Card.Color.red:
                                    _card._maskImg.material.SetColor("_EmissionColor", new Color(255f / 255f, 38f / 255f, 0f) * 2f);
                                    _card._maskImg.gameObject.SetActive(true);
                                    break;
                                case Card.Color.yellow:
                                    _card._maskImg.material.SetColor("_EmissionColor", new Color(171f / 255f, 154f / 255f, 77f / 255f) * 2f);
                                    _card._maskImg.gameObject.SetActive(true);
                                    break;
                                case Card.Color.black:
                                    _card._maskImg.material.SetColor("_EmissionColor", new Color(143f / 255f, 66f / 255f, 191f / 255f) * 2f);
                                    _card._maskImg.gameObject.SetActive(true);
                                    break;
                                default:
                                    break;
                            }

                            if (_card._rect.localScale != new Vector3(1.75f, 1.75f, 1.75f))
                            {
                                _card._rect.localScale = new Vector3(1.75f, 1.75f, 1.75f);
                            }
                        }
                        else
                        {
                            Canvas _cardCanvas = _card.gameObject.GetComponent<Canvas>();
                            if (_cardCanvas != null)
                            {
                                DestroyImmediate(_card.gameObject.GetComponent<GraphicRaycaster>());
                                DestroyImmediate(_cardCanvas);

                                _card._maskImg.gameObject.SetActive(false);

                                _card._rect.localScale = new Vector3(1, 0.9152542f, 0.9152542f);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first held card that can go on the field's last child, and false for
        /// an empty hand; the field must hold at least one card.
        /// </summary>
        public bool CanPlay()
        {
            for (int i = 0; i < Count; i++)
            {
                Card card = rect.GetChild(i).gameObject.GetComponent<Card>();

                if(card is NumericCard)
                {
                    Card topCard = Manager.instance._field.GetChild(Manager.instance._field.childCount - 1).gameObject.GetComponent<Card>();

                    // Between two numeric cards, matching colour or number is enough; against a
                    // non-numeric top card only colour counts.
                    if(topCard is NumericCard)
                    {
                        if(card.color == topCard.color || ((NumericCard)card).number == ((NumericCard)topCard).number)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if(card.color == topCard.color)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // A non-numeric black card matches anything; otherwise a special card matches
                    // by colour, or by the same special kind when the top card is also special.
                    if(card.color == Card.Color.black)
                    {
                        return true;
                    }

                    Card topCard = Manager.instance._field.GetChild(Manager.instance._field.childCount - 1).gameObject.GetComponent<Card>();

                    if (topCard is NumericCard)
                    {
                        if(card.color == topCard.color)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if(card.color == topCard.color || ((SpecialCard)card).special == ((SpecialCard)topCard).special)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// siblingIndex fixes the card's place in the row, so the index RemoveCard returned puts it
        /// back; flip is passed to RepositionCards and repositionTime overrides getCardTime.
        /// </summary>
        public void AddCard(Card card, int? siblingIndex = null, bool flip = false, float? repositionTime = null)
        {
            if(!card.gameObject.activeSelf)
            {
                card.gameObject.SetActive(true);
            }

            if(card._rect.parent != rect)
            {
                card._rect.SetParent(rect);
            }

            if (siblingIndex != null)
            {
                card._rect.SetSiblingIndex((int)siblingIndex);
            }
            
            // Width is a seventh of the hand width; unless flip is set it is then doubled and the
            // height cut by the same amount. Example: a 700-wide hand gives width 100, then 200
            // with the height lowered by 100.
            float card_size = rect.sizeDelta.x / 7;
            card._rect.sizeDelta = new Vector2(card_size, card._rect.sizeDelta.y);

            if(!flip)
            {
                card._rect.sizeDelta += new Vector2(card_size, -card_size);
            }

            // The counter label is parsed and rewritten, so it must always hold an integer or
            // int.Parse throws.
            countTxt.text = (int.Parse(countTxt.text) + 1).ToString();

            RepositionCards(card, flip, repositionTime);

            FModHandler.Play("event:/MiniGameUno/GrabCard");
        }

        public int RemoveCard(Card card, bool flip = false, float? repositionTime = null)
        {
            // The index is read before the card leaves the hand; moving it to the scene root drops
            // Count, and RepositionCards then closes the gap without moving it.
            int index = card._rect.GetSiblingIndex();
            card._rect.SetParent(card._rect.root);
            
            countTxt.text = (int.Parse(countTxt.text) - 1).ToString();

            RepositionCards(card, flip, repositionTime);

            FModHandler.Play("event:/MiniGameUno/DropCard");

            return index;
        }

        /// <summary>
        /// Removes and returns the first card whose id matches, with default flip and timing;
        /// returns null when none does.
        /// </summary>
        public Card RemoveCard(string id)
        {
            for (int i = 0; i < Count; i++)
            {
                Card _card = rect.GetChild(i).gameObject.GetComponent<Card>();

                if (_card.id == id)
                {
                    RemoveCard(_card);
                    return _card;
                }
            }

            return null;
        }

        /// <summary>
        /// The card argument is overwritten in the loop, so the layout depends only on the hand's
        /// current children.
        /// </summary>
        public void RepositionCards(Card card, bool flip = false, float? repositionTime = null)
        {
            if (repositionTime == null)
            {
                repositionTime = getCardTime;
            }
            
            // Up to seven cards sit one card width apart, centred; beyond seven they are squeezed
            // to span the hand width minus one card. Example, width 700, not inverted: card_size
            // 100; 3 cards give offset -150 + 50 = -100 and step 600 / 6 = 100, so x = -100, 0,
            // 100; 9 cards give offset -300 and step 600 / 8 = 75, running from -300 to 300.
            float card_size = rect.sizeDelta.x / 7;
            float offset_pos_x = (invert ? 1 : -1) * ((card_size / 2) * (rect.childCount < 7 ? rect.childCount : 7)) + (invert ? -(card_size / 2) : (card_size / 2));
            float slots_size_x = (rect.sizeDelta.x - card_size) / (rect.childCount < 7 ? 6 : rect.childCount - 1);

            for (int i = 0; i < rect.childCount; i++)
            {
                card = rect.GetChild(i).gameObject.GetComponent<Card>();
                // The curve input climbs from 0 at each end to 100 in the middle: 3 cards give
                // inputs 0, 100, 0. A lone card gets y 0, which also avoids dividing by zero. z
                // comes from the card's current position.
                Vector3 pos_dest = new Vector3(offset_pos_x + (invert ? -slots_size_x * i : slots_size_x * i),
                    rect.childCount > 1 ? distributionCurve.Evaluate(-Mathf.Abs(i * (-200f / (rect.childCount - 1)) + 100) + 100) : 0, card._rect.position.z);

                if (pos_dest != card._rect.localPosition)
                {
                    card.LocalMove(pos_dest, (float)repositionTime);
                }

                // Flipped cards are only turned back to a y rotation of 0 and get no fan tilt.
                if (flip)
                {
                    if (card._rect.localEulerAngles.y != 0)
                    {
                        card.Flip((float)repositionTime);
                    }
                }
                else
                {
                    // localEulerAngles reports z from 0 to 360, so a -12.86 tilt reads 347.14;
                    // subtracting 360 puts the start angle in the target's signed range.
                    Vector3 rotation_src = card._rect.localEulerAngles;
                    if (rotation_src.z > 180f)
                    {
                        rotation_src = new Vector3(rotation_src.x, rotation_src.y, rotation_src.z - 360);
                    }
                    // The total spread is 8.571428 degrees per card, capped at 30, shared evenly
                    // from -half to +half (reversed when inverted). Example: 3 cards spread 25.71,
                    // giving -12.86, 0 and 12.86; from 4 cards on the spread stays 30. A lone card
                    // stays upright.
                    Vector3 rotation_dest = new Vector3(0, card._rect.localEulerAngles.y, rect.childCount > 1 ? i * ((invert ? -Mathf.Clamp(8.571428f * rect.childCount, -30f, 30f) : Mathf.Clamp(8.571428f * rect.childCount, -30f, 30f)) / (rect.childCount - 1)) + (invert ? Mathf.Clamp(8.571428f * rect.childCount, -30f, 30f) / 2 : -Mathf.Clamp(8.571428f * rect.childCount, -30f, 30f) / 2) : 0);

                    if (rotation_dest != card._rect.localEulerAngles)
                    {
                        card.LocalRotate(rotation_src, rotation_dest, (float)repositionTime);
                    }
                }
            }
        }
    }

}
