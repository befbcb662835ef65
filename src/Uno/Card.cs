/*
 * Drives one on-screen card: coroutine tweens for position, rotation and scale, drag-and-drop from
 * the bottom player's hand, and placement on the shared play field. A drag begins on pointer down
 * only when the game is running, it is the bottom player's turn and the card sits in that hand.
 * The drag coroutine follows the mouse and pulls the card out of or back into the Hand, and
 * pointer up clears the static flag that ends it; a card released outside a hand is played only if
 * CanBePlayed allows.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Uno
{
    public class Card : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Color { blue, purple, red, yellow, black }

        [Attributes.Foldout("Information")] public string id;
        [Attributes.Foldout("Information")] public Color color;

        /// <summary>
        /// Each tween kind keeps its running coroutine so a new request can stop the previous one
        /// instead of letting two fight over the same transform.
        /// </summary>
        Coroutine moveCoroutine;
        Coroutine rotateCoroutine;
        Coroutine scaleCoroutine;
        /// <summary>
        /// Static, so it is shared by every card: it marks that a card is being dragged, and
        /// setting it false in OnPointerUp is what ends the DragCoroutine loop.
        /// </summary>
        public static bool drag;
        public virtual RectTransform _rect { get { return GetComponent<RectTransform>(); } }
        Image maskImg;
        public Image _maskImg { get { return maskImg; } }

        private void OnValidate()
        {
            if (string.IsNullOrEmpty(id))
            {
                // A fresh GUID is assigned only when the id is empty, so an id set in the
                // inspector survives later validations.
                id = Guid.NewGuid().ToString();
            }
        }
        private void Awake()
        {
            // The mask image must sit on the last child of the card; a card with no children makes
            // GetChild(-1) throw here.
            maskImg = _rect.GetChild(_rect.childCount - 1).gameObject.GetComponent<Image>();
        }

        #region Controllers
        public void LocalMove(Vector3 finalLocalPosition, float time = 1)
        {
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
            }
            moveCoroutine = StartCoroutine(LocalMoveCoroutine(finalLocalPosition, time));
        }
        private IEnumerator LocalMoveCoroutine(Vector3 finalLocalPosition, float time)
        {
            Vector3 initialLocalPosition = _rect.localPosition; // Posición inicial.
            // The step per frame covers the whole offset in time seconds: with time 0.5 the speed
            // is 2, so each frame moves offset*2*deltaTime and the remaining distance reaches zero
            // after about 0.5 s.
            float speed = 1 / time; // Velocidad.
            float distance = Vector3.Distance(initialLocalPosition, finalLocalPosition); // Distancia.

            while (distance > 0) // Mientras haya una distancia que recorrer.
            {
                distance -= ((finalLocalPosition - initialLocalPosition) * speed * Time.deltaTime).magnitude; // Actualiza el valor de la distancia restante.
                if (distance <= 0) break;
                _rect.localPosition += (finalLocalPosition - initialLocalPosition) * speed * Time.deltaTime; // Interpola la posición usando las posiciones inicial y final.
                yield return null; // Espera al siguiente frame.
            }

            _rect.localPosition = finalLocalPosition; // Una vez que la distancia sea 0, establece la posición final.
            moveCoroutine = null;
        }

        public void LocalRotate(Vector3 finalLocalEulerAngles, float time)
        {
            if (rotateCoroutine != null)
            {
                StopCoroutine(rotateCoroutine);
            }
            Vector3 initialLocalEulerAngles = _rect.localEulerAngles;
            rotateCoroutine = StartCoroutine(LocalRotateCoroutine(initialLocalEulerAngles, finalLocalEulerAngles, time));
        }

        public void LocalRotate(Vector3 initialLocalEulerAngles, Vector3 finalLocalEulerAngles, float time)
        {
            if (rotateCoroutine != null)
            {
                StopCoroutine(rotateCoroutine);
            }
            rotateCoroutine = StartCoroutine(LocalRotateCoroutine(initialLocalEulerAngles, finalLocalEulerAngles, time));
        }

        private IEnumerator LocalRotateCoroutine(Vector3 initialLocalEulerAngles, Vector3 finalLocalEulerAngles, float time)
        {
            float t = Time.time;
            // Interpolates Euler angles linearly by elapsed fraction, e.g. 0 to 180 over 1 s gives
            // 90 at 0.5 s; the line after the loop snaps to the exact target since the last
            // frame's fraction is usually below 1.
            for (; Time.time <= t + time;)
            {
                _rect.localEulerAngles = initialLocalEulerAngles + ((finalLocalEulerAngles - initialLocalEulerAngles) * ((Time.time - t) / time));
                yield return null;
            }
            _rect.localEulerAngles = finalLocalEulerAngles;
        }
        public void Flip(float time)
        {
            LocalRotate(Vector3.zero, time);
        }
        public void LocalScale(Vector3 finalLocalScale, float time = 0.1f)
        {
            if (scaleCoroutine != null)
            {
                StopCoroutine(scaleCoroutine);
            }
            scaleCoroutine = StartCoroutine(LocalScaleCoroutine(finalLocalScale, time));

        }
        private IEnumerator LocalScaleCoroutine(Vector3 finalLocalScale, float time)
        {
            Vector3 initialLocalScale = _rect.localScale;
            float t = Time.time;
            for (; Time.time < t + time;)
            {
                _rect.localScale = initialLocalScale + ((finalLocalScale - initialLocalScale) * ((Time.time - t) / time));
                yield return null;
            }
            _rect.localScale = finalLocalScale;
            scaleCoroutine = null;
        }
        #endregion

        #region Drag
        public void OnPointerDown(PointerEventData eventData)
        {
            if (Manager.instance._isRunning && Manager.instance._bottomPlayer.position == Manager.instance._turn && _rect.parent.gameObject.tag == "Bottom Player Hand")
            {
                StartCoroutine(DragCoroutine());
            }
        }
        IEnumerator DragCoroutine()
        {
            // The hand is captured up front so the card can return to it later; siblingIndex stays
            // -1 while the card counts as in the hand and holds the slot RemoveCard returned once
            // pulled out.
            Hand hand = _rect.parent.gameObject.GetComponent<Hand>();
            int siblingIndex = -1;
            Vector3 initialPosition = _rect.position;
            drag = true;
            {
                while (drag)
                {
                    _rect.position = Input.mousePosition;
                    // Moving 75 units vertically from the start pulls the card out of the hand;
                    // coming back within that band reinserts it at the same slot, so hovering near
                    // the hand is reversible.
                    if (Mathf.Abs(_rect.position.y - initialPosition.y) >= 75)
                    {
                        if (siblingIndex == -1)
                        {

                            siblingIndex = hand.RemoveCard(this, true, 0.1f);
                        }
                    }
                    else if (siblingIndex != -1)
                    {
                        hand.AddCard(this, siblingIndex, true, 0.1f);
                        siblingIndex = -1;
                    }
                    yield return null;
                }
                // After release, a parent without a Hand means the card was taken out: it is
                // played if allowed, otherwise returned to its old slot; still in a hand, it only
                // gets its scale reset and the hand re-lays out.
                if (_rect.parent.gameObject.GetComponent<Hand>() == null)
                {
                    if (CanBePlayed())
                    {
                        Play(null);
                    }
                    else
                    {
                        hand.AddCard(this, siblingIndex, true, 0.1f);
                        _rect.localScale = new Vector3(1, 0.9152542f, 0.9152542f);
                    }
                }
                else
                {
                    _rect.localScale = new Vector3(1, 0.9152542f, 0.9152542f);
                    hand.RepositionCards(this, true, 0.1f);
                }
            }
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            if (drag)
            {
                _maskImg.gameObject.SetActive(false);
                // The GraphicRaycaster goes first because it requires a Canvas on the same object,
                // so the Canvas cannot be destroyed while it remains; DestroyImmediate removes
                // both within this frame.
                DestroyImmediate(GetComponent<GraphicRaycaster>());
                DestroyImmediate(GetComponent<Canvas>());
                _rect.localScale = new Vector3(1, 0.9152542f, 0.9152542f);
                drag = false;
            }
        }
        #endregion

        #region Play
        public virtual bool CanBePlayed()
        {
            // A subclass must override this for a dragged card ever to be played.
            return false; // Por defecto, dependerá de las reglas de cada juego.
        }
        public virtual void Play(int? color = null)
        {
            if (_rect.parent != Manager.instance._field)
            {
                _rect.SetParent(Manager.instance._field);
            }
            if (_rect.localPosition != Vector3.zero)
            {
                _rect.localPosition = Vector3.zero;
            }
            if (_rect.sizeDelta != new Vector2(308, 512))
            {
                _rect.sizeDelta = new Vector2(308, 512);
            }
            // A random tilt between -10 and 10 degrees is added only when z is exactly 0, so a
            // card already tilted keeps its angle.
            if (_rect.localEulerAngles.z == 0)
            {
                _rect.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-10f, 10f));
            }
            if (_rect.localScale != new Vector3(0.6666665f, 0.7272727f, 0.7272725f))
            {
                _rect.localScale = new Vector3(0.6666665f, 0.7272727f, 0.7272725f);
            }
            FModHandler.Play("event:/MiniGameUno/PlayCard");
        }
        #endregion
        public void Clean(bool flip)
        {
            StopAllCoroutines();
            if (flip)
            {
                _rect.localEulerAngles = Vector3.zero;
            }
            _rect.localScale = Vector3.one;
        }
    }
}
