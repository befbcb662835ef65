using UnityEngine;
using Attributes;
using System.Collections;
using UnityEngine.EventSystems;

namespace TalleRa
{
    /// <summary>
    /// Contiene el comportamiento y referencia de una carta individual
    /// en el juego "TalleRa".
    /// </summary>
    public class Card : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Color de la carta.
        /// </summary>
        public enum Color { blue, purple, red, yellow, black }

        [Title("Information")]
        public string id;
        public Color color;

        private Coroutine moveCoroutine;
        private Coroutine rotateCoroutine;
        private Coroutine scaleCoroutine;

        /// <summary>
        /// Static, so it is shared by all cards: only one card can be dragged at a time and any
        /// release ends it.
        /// </summary>
        public static bool drag;

        /// <summary>
        /// Acceso al componente <see cref="RectTransform"/> de la carta.
        /// </summary>
        public virtual RectTransform _Rect => GetComponent<RectTransform>();

        /// <summary>
        /// Se llama cuando cambian las variables serializadas del componente.
        /// </summary>
        private void OnValidate()
        {
            if (string.IsNullOrEmpty(id))
            {
                // Runs in the editor, giving each card a unique id once; online play uses it to
                // identify the card.
                id = System.Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Mueve el objetivo en un tiempo dado.
        /// </summary>
        /// <param name="finalLocalPosition"> Posición relativa al objeto final. </param>
        /// <param name="time"> Tiempo necesario para completar la acción. </param>
        public void LocalMove(Vector3 finalLocalPosition, float time = 1f)
        {
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
            }

            moveCoroutine = StartCoroutine(LocalMoveCoroutine(finalLocalPosition, time));
        }

        /// <summary>
        /// Se encarga de mover el objetivo.
        /// </summary>
        /// <param name="finalLocalPosition"> Posición relativa al objeto final. </param>
        /// <param name="time"> Tiempo necesario para completar la acción. </param>
        /// <returns> <see cref="IEnumerator"/> Utilizado para iterar. </returns>
        private IEnumerator LocalMoveCoroutine(Vector3 finalLocalPosition, float time)
        {
            Vector3 initialLocalPosition = _Rect.localPosition;
            // Time zero would make the speed infinite; callers must pass a positive time.
            float speed = 1f / time;
            float distance = Vector3.Distance(initialLocalPosition, finalLocalPosition);

            while (distance > 0f)
            {
                // Remaining distance is reduced by each frame's step; the loop stops before
                // overshooting and snaps to the target.
                distance -= ((finalLocalPosition - initialLocalPosition) * speed * Time.deltaTime).magnitude;

                if (distance <= 0f)
                    break;

                _Rect.localPosition += (finalLocalPosition - initialLocalPosition) * speed * Time.deltaTime;
                
                yield return null;
            }

            _Rect.localPosition = finalLocalPosition;
            moveCoroutine = null;
        }

        /// <summary>
        /// Se encarga de rotar la carta.
        /// </summary>
        /// <param name="finalLocalEulerAngles"> Posición relativa al objeto final. </param>
        /// <param name="time"> Tiempo necesario para completar la acción. </param>
        public void LocalRotate(Vector3 finalLocalEulerAngles, float time)
        {
            if (rotateCoroutine != null)
            {
                StopCoroutine(rotateCoroutine);
            }

            Vector3 initialLocalEulerAngles = _Rect.localEulerAngles;

            rotateCoroutine = StartCoroutine(LocalRotateCoroutine(initialLocalEulerAngles, finalLocalEulerAngles, time));
        }

        /// <summary>
        /// Se encarga de rotar la carta.
        /// </summary>
        /// <param name="initialLocalEulerAngles"> Posición inicial. </param>
        /// <param name="finalLocalEulerAngles"> Posición relativa al objeto final. </param>
        /// <param name="time"> Tiempo necesario para completar la acción. </param>
        public void LocalRotate(Vector3 initialLocalEulerAngles, Vector3 finalLocalEulerAngles, float time)
        {
            if (rotateCoroutine != null)
            {
                StopCoroutine(rotateCoroutine);
            }

            rotateCoroutine = StartCoroutine(LocalRotateCoroutine(initialLocalEulerAngles, finalLocalEulerAngles, time));
        }

        /// <summary>
        /// Se encarga de rotar la carta.
        /// </summary>
        /// <param name="initialLocalEulerAngles"> Posición inicial. </param>
        /// <param name="finalLocalEulerAngles"> Posición relativa al objeto final. </param>
        /// <param name="time"> Tiempo necesario para completar la acción. </param>
        /// <returns> <see cref="IEnumerator"/> Utilizado para iterar. </returns>
        private IEnumerator LocalRotateCoroutine(Vector3 initialLocalEulerAngles, Vector3 finalLocalEulerAngles, float time)
        {
            float t = Time.time;
            // Linear interpolation of raw Euler angles, so a change crossing 0/360 turns the long
            // way unless the caller normalises the start value.
            while (Time.time <= t + time)
            {
                _Rect.localEulerAngles = initialLocalEulerAngles + (finalLocalEulerAngles - initialLocalEulerAngles) * ((Time.time - t) / time);

                yield return null;
            }

            _Rect.localEulerAngles = finalLocalEulerAngles;
        }

        /// <summary>
        /// Se encarga de realizar la rotación de una carta.
        /// </summary>
        /// <param name="time"> Tiempo necesario para completar la acción. </param>
        public void Flip(float time)
        {
            // Flipping means rotating back to zero from the current angles, which shows the face.
            LocalRotate(Vector3.zero, time);
        }

        /// <summary>
        /// Se encarga de realizar la escala de una carta.
        /// </summary>
        /// <param name="finalLocalScale"> Escala final. </param>
        /// <param name="time"> Tiempo necesario para completar la acción. </param>
        public void LocalScale(Vector3 finalLocalScale, float time = 0.1f)
        {
            if (scaleCoroutine != null)
            {
                StopCoroutine(scaleCoroutine);
            }

            scaleCoroutine = StartCoroutine(LocalScaleCoroutine(finalLocalScale, time));
        }

        /// <summary>
        /// Se encarga de realizar la escala de una carta.
        /// </summary>
        /// <param name="finalLocalScale"> Escala final. </param>
        /// <param name="time"> Tiempo necesario para completar la acción. </param>
        /// <returns> <see cref="IEnumerator"/> Utilizado para iterar. </returns>
        private IEnumerator LocalScaleCoroutine(Vector3 finalLocalScale, float time)
        {
            Vector3 initialLocalScale = _Rect.localScale;
            float t = Time.time;
            while (Time.time < t + time)
            {
                _Rect.localScale = initialLocalScale + (finalLocalScale - initialLocalScale) * ((Time.time - t) / time);

                yield return null;
            }

            _Rect.localScale = finalLocalScale;
            scaleCoroutine = null;
        }

        /// <summary>
        /// Se llama cuando el usuario presiona el componente.
        /// </summary>
        /// <param name="eventData"> Datos del toque. </param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // Only the local player's hand cards respond, and only when the game is running and it
            // is turn 0.
            if (Manager.instance._GameState > 0 && Manager.instance._Turn == 0 && _Rect.parent.gameObject.tag == "Main Player Hand")
            {
                // A temporary override canvas draws the dragged card above the others; OnPointerUp
                // destroys it.
                Canvas canvas = gameObject.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingOrder = 1;
                canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.Normal;

                _Rect.localScale = new Vector3(1.75f, 1.75f, 1.75f);

                StartCoroutine(DragCoroutine());
            }
        }

        /// <summary>
        /// Se encarga del comportamiento de arrastre de la carta.
        /// </summary>
        /// <returns> <see cref="IEnumerator"/> Utilizado para iterar. </returns>
        private IEnumerator DragCoroutine()
        {
            Hand hand = _Rect.parent.gameObject.GetComponent<Hand>();
            int siblingIndex = -1;
            Vector3 initialPosition = _Rect.position;

            drag = true;
            while (drag)
            {
                _Rect.position = Input.mousePosition;

                // Moving 75 screen units vertically lifts the card out of the hand; moving back
                // inside puts it back at the same index.
                if (Mathf.Abs(_Rect.position.y - initialPosition.y) >= 75f)
                {
                    if (siblingIndex == -1)
                    {
                        siblingIndex = hand.RemoveCard(this, true, 0.1f);
                    }
                }
                else
                {
                    if (siblingIndex != -1)
                    {
                        hand.AddCard(this, siblingIndex, true, false, 0.1f);
                        siblingIndex = -1;
                    }
                }

                yield return null;
            }

            // If the card is still out of the hand when released, it is played; otherwise the hand
            // is laid out again.
            if (_Rect.parent.gameObject.GetComponent<Hand>() == null)
            {
                Play(hand, siblingIndex, id);
            }
            else
            {
                hand.RepositionCards(this, true, true, 0.1f);
            }
        }


        /// <summary>
        /// Se llama cuando el usuario deja de presionar.
        /// </summary>
        /// <param name="eventData"> Datos del toque. </param>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (drag)
            {
                Destroy(GetComponent<Canvas>());
                _Rect.localScale = Vector3.one;
                drag = false;
            }
        }

        /// <summary>
        /// Se encarga de jugar la carta.
        /// </summary>
        /// <param name="hand"> <see cref="Hand"/> de la carta. </param>
        /// <param name="siblingIndex"> Posición de la carta. </param>
        /// <param name="id"> Id de la carta. </param>
        public virtual void Play(Hand hand, int siblingIndex, string id)
        {
            FModHandler.Play("event:/MiniGameUno/PlayCard");

            // Each assignment is guarded so a card already on the field keeps its state; setting
            // parent first makes the later local values relative to the field.
            if (_Rect.parent != Manager.instance._Field)
            {
                _Rect.SetParent(Manager.instance._Field);
            }

            if(_Rect.localPosition != Vector3.zero)
            {
                _Rect.localPosition = Vector3.zero;
            }

            if(_Rect.sizeDelta != new Vector2(308f, 512f))
            {
                _Rect.sizeDelta = new Vector2(308f, 512f);
            }

            // A random tilt of up to 10 degrees is applied only when the card has no tilt yet, so
            // a replayed card keeps its angle.
            if(_Rect.localEulerAngles.z == 0f)
            {
                _Rect.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-10f, 10f));
            }
                
            if(_Rect.localScale != new Vector3(0.6666665f, 0.7272727f, 0.7272725f))
            {
                _Rect.localScale = new Vector3(0.6666665f, 0.7272727f, 0.7272725f);
            }

            // The game ends when the hand is empty after this card leaves it.
            if (hand.Count == 0)
            {
                Manager.instance.GameOver();
            }

            // Only the local player's plays are sent to opponents, which keeps received moves from
            // being sent back out.
            if (Manager.instance._Turn == 0 && Manager._Instance<OnlineManager>() != null)
            {
                Net.View.instance.PlayCard(Net.Connector.nickname, siblingIndex, id);
            }
        }
    }
}
