/*
 * Lets the player drag a UI option out of its holder and drop it into a slot tagged Space. Pointer
 * down lifts the option to a higher transform, enlarges it and starts DragCoroutine. The coroutine
 * follows the mouse each frame and raycasts to remember the Space under it. Pointer up clears the
 * drag flag, so the coroutine leaves its loop and settles the option: a drop into an empty Space
 * parents it there and raises OnItemDropped, and any other drop sends it back to its holder.
 * Restart puts the option back in its holder and clears its sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using City;

namespace Craft
{
    public class Option : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// True while the pointer is held; OnPointerUp clears it to end the loop in DragCoroutine.
        /// </summary>
        private bool drag;
        /// <summary>
        /// The Space under the pointer on the last frame of a drag, or null; it keeps its value
        /// after a drop and is read again on the next pointer down.
        /// </summary>
        private GameObject space;

        /// <summary>
        /// Holder captured in Awake; the option returns here when a drop fails and in Restart.
        /// </summary>
        private RectTransform parent;
        private RectTransform rect;

        /// <summary>
        /// Static, so every Option shares one set of handlers; it fires only when an option lands
        /// in an empty Space.
        /// </summary>
        public static System.Action OnItemDropped;

        /// <summary>
        /// Reads the active state of the current transform parent, which is the holder only while
        /// the option sits in it.
        /// </summary>
        public bool _IsAvailable { get { return transform.parent.gameObject.activeSelf; } }

        void Awake()
        {
            rect = GetComponent<RectTransform>();
            parent = transform.parent.gameObject.GetComponent<RectTransform>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // When the remembered Space has no children, the hint text for its side is shown
            // again: a name containing Right picks the right text, and any other name picks the
            // left.
            if (space != null && space.GetComponent<RectTransform>().childCount == 0)
            {
                if (space.name.Contains("Right"))
                {
                    CraftUIManager.instance._RightTxt.SetActive(true);
                } else
                {
                    CraftUIManager.instance._LeftTxt.SetActive(true);
                }
            }    


            PopUpUI _popUpUI = rect.root.gameObject.GetComponent<PopUpUI>();

            // Moves the option six transform levels up so it draws above the layout while dragged,
            // or into the popup container when the root carries a PopUpUI.
            rect.SetParent(rect.parent.parent.parent.parent.parent.parent);
            if (_popUpUI != null)
                rect.SetParent(_popUpUI.PPopUpContainer);

            rect.localScale = new Vector3(1.25f, 1.25f, 1.25f);

            FModHandler.Play("event:/UserInteface/Drag");

            StartCoroutine(DragCoroutine(eventData));

        }

        IEnumerator DragCoroutine (PointerEventData pointerEventData)
        {
            drag = true;

            // Activar partícula de arrastrar
            ParticleSystem _dragParticles = CraftUIManager.instance._DragParticles;
            _dragParticles.Play();
            RectTransform _dragParticlesRectTransform = _dragParticles.gameObject.transform as RectTransform;

            ParticleSystem _dropParticles = CraftUIManager.instance._DropParticles;
            RectTransform _dropParticlesRectTransform = _dropParticles.transform as RectTransform;

            _dropParticles.Stop();
            _dropParticles.Clear();



            while (drag)
            {
                rect.position = Input.mousePosition;             
                _dragParticlesRectTransform.position = rect.position - Vector3.forward;                // Moviendo partícula

                pointerEventData.position = Input.mousePosition;

                // Raycasts at the mouse position; the first hit tagged Space is kept, and a frame
                // with no such hit clears space.
                List<RaycastResult> _results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerEventData, _results);

                bool _inSpace = false;
                for (int i = 0; i < _results.Count; i++)
                {
                    if (_results[i].gameObject.tag == "Space")
                    {
                        if (space != _results[i].gameObject)
                        {
                            space = _results[i].gameObject;
                        }

                        _inSpace = true;
                        break;
                    }
                }

                if (!_inSpace)
                {
                    if (space != null)
                    {
                        space = null;
                    }
                }

                yield return 0;
            }

            // With no Space under the pointer at release, the option goes back to its holder.
            if(space == null)
            {
                rect.SetParent(parent);
                rect.localPosition = Vector3.zero;
            }
            else
            {
                // A Space that already has a child does not take a second option from this drop.
                if(space.GetComponent<RectTransform>().childCount > 0)
                {
                    rect.SetParent(parent);
                    rect.localPosition = Vector3.zero;
                }
                else
                {
                    rect.SetParent(space.GetComponent<RectTransform>());

                    // Here only the exact name Right Space selects the right hint text; any other
                    // name hides the left one.
                    if (rect.parent.gameObject.name == "Right Space")
                    {
                        CraftUIManager.instance._RightTxt.SetActive(false);
                    } else
                    {
                        CraftUIManager.instance._LeftTxt.SetActive(false);
                    }

                    rect.localPosition = Vector3.zero;

                    OnItemDropped?.Invoke();
                    Debug.Log("Recibido el item");
                }
            }


            rect.localScale = Vector3.one;

            // DESACTIVAR PARTÍCULA DE ARRASTRAR
            _dragParticles.Stop();
            _dragParticles.Clear();

            // Activar partícula de Soltar
            _dropParticlesRectTransform.position = Input.mousePosition;
            _dropParticles.Play();

            // Desactivar partícula abandonada
            _dragParticlesRectTransform.position = Vector2.one * 1000000000;


            // Runs after every drop, placed or returned, so the validator sees the final layout.
            CraftUIManager.instance.CombineValidator();

            // Waits for the drop system's duration plus its longest start lifetime, so the last
            // particles finish before the emitter is moved away.
            yield return new WaitForSeconds(_dropParticles.main.duration + _dropParticles.main.startLifetime.constantMax);

            // Desactivar partícula en reposo
            _dropParticlesRectTransform.position = Vector2.one * 1000000000;

        }

        /// <summary>
        /// Only clears the flag; the coroutine sees it after its current one-frame yield and then
        /// settles the option.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            FModHandler.Play("event:/UserInteface/Drop");
            drag = false;
        }

        /// <summary>
        /// Returns the option to its holder, renames it Option and clears its Image sprite.
        /// </summary>
        public void Restart(bool keepHolderActive = false)
        {
            rect.SetParent(parent);
            rect.localPosition = Vector3.zero;

            gameObject.name = "Option";
            gameObject.GetComponent<Image>().sprite = null;

            // The holder is left active only when the argument is true.
            parent.gameObject.SetActive(keepHolderActive);

        }
    }
}
