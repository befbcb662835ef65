/*
 * Drives the pet-washing interaction. Pressing the sponge starts a per-frame coroutine that moves
 * the sponge with the pointer and raycasts the UI under it. While the sponge moves over the object
 * named "Wash Button" and the manager's _WashTime is above zero, it plays the wash sound once,
 * emits bubbles, drains _WashTime by frame time and sets the current pet's "reaction" animator
 * flag; any other frame stops all three. Releasing ends the loop, returns the sponge to its
 * starting anchored position, and invokes OnWashEnd before clearing it.
 */
using UnityEngine;
using Attributes;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace Personalization.Pet
{
    /// <summary>
    /// Contiene la lógica para gestionar el comportamiento de lavado
    /// de la mascota dentro del juego "Personalization", opera con
    /// los eventos <see cref="IPointerDownHandler"/> y <see cref="IPointerUpHandler"/>
    /// </summary>
    public class Sponge : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Raised when the coroutine starts and cleared only by OnPointerUp; the loop tests it
        /// after every yield, so a release ends the coroutine on its next resume.
        /// </summary>
        private bool drag;

        [Foldout("Information")]
        [SerializeField] private ParticleSystem bubles;

        /// <summary>
        /// Captured in Awake, before any drag has moved the sponge, and restored on every release.
        /// </summary>
        private Vector3 initialAnchoredPosition;

        /// <summary>
        /// Keeps the wash sound from being restarted every frame of one continuous scrub; it is
        /// reset to false wherever the sound is stopped.
        /// </summary>
        private bool isPlay;

        private RectTransform rect;

        [Foldout("Components")]
        [SerializeField] private PersonalizationManager personalizationManager;

        [SerializeField] private GraphicRaycaster raycaster;

        [SerializeField] private EventSystem eventSystem;

        /// <summary>
        /// Static, so one callback is shared by every Sponge; PersonalizationTutorial assigns it to
        /// advance the "Tutorial Pets" banners after a wash.
        /// </summary>
        public static Action OnWashEnd = default;

        /// <summary>
        /// Inicializa las variables del componente.
        /// </summary>
        private void Awake()
        {
            rect = GetComponent<RectTransform>();
            initialAnchoredPosition = rect.anchoredPosition;
        }

        /// <summary>
        /// Se llama al presionar el componente que implementa este método.
        /// </summary>
        /// <param name="eventData"> Datos del toque. </param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // OnPointerDown only starts the per-frame loop; all washing work happens inside the
            // coroutine.
            StartCoroutine(DragCoroutine());
        }

        /// <summary>
        /// Se encarga de brindar el efecto de limpieza a la mascota.
        /// </summary>
        /// <returns> <see cref="System.Collections.IEnumerator"/> utilizado para la iteración. </returns>
        private System.Collections.IEnumerator DragCoroutine()
        {
            drag = true;
            // Used to detect real motion: the effects run only on frames where the sponge actually
            // moved.
            Vector2 lastPosition = rect.position;

            while (drag)
            {
                // The sponge follows the pointer every frame until release.
                rect.position = (Vector2)Input.mousePosition;
                // A new event at the current pointer position is raycast each frame, so the button
                // check reflects where the sponge is now, not where the press began.
                PointerEventData pointerEventData = new PointerEventData(eventSystem);
                pointerEventData.position = Input.mousePosition;
                List<RaycastResult> results = new List<RaycastResult>();
                raycaster.Raycast(pointerEventData, results);

                bool flag = false;
                foreach (RaycastResult result in results)
                {
                    // Matching is by GameObject name, so renaming that object in the scene stops
                    // all washing.
                    if (result.gameObject.name == "Wash Button")
                    {
                        flag = true;
                        break;
                    }
                }

                if (flag)
                {
                    // A movement threshold of 1e-5: if the pointer stays still between frames, the
                    // distance is 0, so the stop branch runs and holding still over the button
                    // neither drains time nor animates.
                    if(((Vector2)rect.position - lastPosition).magnitude >=  1e-5f)
                    {
                        // _WashTime is the remaining wash budget. For example, a budget of 2 at 60
                        // frames per second loses about 0.0167 per moving frame, so it lasts about
                        // 120 moving frames; after that, scrubbing only stops the effects.
                        if (personalizationManager._WashTime > 0f)
                        {
                            if (!isPlay)
                            {
                                isPlay = true;
                                FModHandler.Play("event:/Pets/Wash");
                            }

                            bubles.Play();

                            personalizationManager._WashTime -= Time.deltaTime;

                            // The default case applies the flag to _Octopus for any pet value that
                            // is not cat, dog or bird.
                            switch(personalizationManager._Pet)
                            {
                                case Inventory.Pet.cat:

                                    personalizationManager._Inventory._Cat.GetComponent<Animator>().SetBool("reaction", true);
                                    break;

                                case Inventory.Pet.dog:

                                    personalizationManager._Inventory._Dog.GetComponent<Animator>().SetBool("reaction", true);
                                    break;

                                case Inventory.Pet.bird:

                                    personalizationManager._Inventory._Bird.GetComponent<Animator>().SetBool("reaction", true);
                                    break;

                                default:

                                    personalizationManager._Inventory._Octopus.GetComponent<Animator>().SetBool("reaction", true);
                                    break;
                            }

                        }
                        else
                        {
                            // The budget is spent, so the sound, bubbles and reaction stop even
                            // though the sponge is still scrubbing.
                            FModHandler.Stop("event:/Pets/Wash");
                            isPlay = false;
                            bubles.Stop();

                            switch (personalizationManager._Pet)
                            {
                                case Inventory.Pet.cat:

                                    personalizationManager._Inventory._Cat.GetComponent<Animator>().SetBool("reaction", false);
                                    break;

                                case Inventory.Pet.dog:

                                    personalizationManager._Inventory._Dog.GetComponent<Animator>().SetBool("reaction", false);
                                    break;

                                case Inventory.Pet.bird:

                                    personalizationManager._Inventory._Bird.GetComponent<Animator>().SetBool("reaction", false);
                                    break;

                                default:

                                    personalizationManager._Inventory._Octopus.GetComponent<Animator>().SetBool("reaction", false);
                                    break;
                            }

                        }
                    }
                    else
                    {
                        // The sponge is over the button but did not move this frame.
                        FModHandler.Stop("event:/Pets/Wash");
                        isPlay = false;
                        bubles.Stop();

                        switch (personalizationManager._Pet)
                        {
                            case Inventory.Pet.cat:

                                personalizationManager._Inventory._Cat.GetComponent<Animator>().SetBool("reaction", false);
                                break;

                            case Inventory.Pet.dog:

                                personalizationManager._Inventory._Dog.GetComponent<Animator>().SetBool("reaction", false);
                                break;

                            case Inventory.Pet.bird:

                                personalizationManager._Inventory._Bird.GetComponent<Animator>().SetBool("reaction", false);
                                break;

                            default:

                                personalizationManager._Inventory._Octopus.GetComponent<Animator>().SetBool("reaction", false);
                                break;
                        }

                    }

                    // Refreshed only while over the button. On re-entry, the first frame compares
                    // against the position where the sponge last stood over it.
                    lastPosition = rect.position;
                }
                else
                {
                    // The pointer is off the button, so all wash effects stop.
                    FModHandler.Stop("event:/Pets/Wash");
                    isPlay = false;
                    bubles.Stop();

                    switch (personalizationManager._Pet)
                    {
                        case Inventory.Pet.cat:

                            personalizationManager._Inventory._Cat.GetComponent<Animator>().SetBool("reaction", false);
                            break;

                        case Inventory.Pet.dog:

                            personalizationManager._Inventory._Dog.GetComponent<Animator>().SetBool("reaction", false);
                            break;

                        case Inventory.Pet.bird:

                            personalizationManager._Inventory._Bird.GetComponent<Animator>().SetBool("reaction", false);
                            break;

                        default:

                            personalizationManager._Inventory._Octopus.GetComponent<Animator>().SetBool("reaction", false);
                            break;
                    }
                }
                
                // Yielding null resumes next frame, giving one raycast and one time deduction per
                // frame.
                yield return null;
            }

            // The loop ended on release, so the bubbles and the pet reaction are turned off; the
            // sound was already stopped in OnPointerUp.
            bubles.Stop();
            switch (personalizationManager._Pet)
            {
                case Inventory.Pet.cat:

                    personalizationManager._Inventory._Cat.GetComponent<Animator>().SetBool("reaction", false);
                    break;

                case Inventory.Pet.dog:

                    personalizationManager._Inventory._Dog.GetComponent<Animator>().SetBool("reaction", false);
                    break;

                case Inventory.Pet.bird:

                    personalizationManager._Inventory._Bird.GetComponent<Animator>().SetBool("reaction", false);
                    break;

                default:

                    personalizationManager._Inventory._Octopus.GetComponent<Animator>().SetBool("reaction", false);
                    break;
            }
        }

        /// <summary>
        /// Se llama cuando el toque termina.
        /// </summary>
        /// <param name="eventData"> Datos del toque. </param>
        public void OnPointerUp(PointerEventData eventData)
        {
            // Clearing drag does not stop the coroutine at once; it exits on its next resume,
            // after the position reset below has already happened.
            FModHandler.Stop("event:/Pets/Wash");
            drag = false;
            rect.anchoredPosition = initialAnchoredPosition;

            // Invoked on every release, even one where no washing occurred. Setting it to null
            // afterwards means a subscriber runs only once.
            OnWashEnd?.Invoke();
            OnWashEnd = null;
        }
    }
}
