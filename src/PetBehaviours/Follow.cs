/*
 * Keeps this object on the pet picked in the global configuration. On Awake the chosen pet
 * transform is placed at the player; after that, every frame this object copies that pet's
 * position. The choice is a string compared against four fixed values. Neither step moves anything
 * when the configuration or its pet entry is missing, or when the string matches none of the four
 * values.
 */
using UnityEngine;
using Attributes;

namespace PetBehaviours
{
    public class Follow : MonoBehaviour
    {
        [Foldout("Pets")]
        [SerializeField] Transform cat;
        [Foldout("Pets")]
        [SerializeField] Transform dog;
        [Foldout("Pets")]
        [SerializeField] Transform bird;
        [Foldout("Pets")]
        [SerializeField] Transform ocotopues; //estamos conscientes del error

        [Foldout("Components")]
        [SerializeField] Transform player = default;

        private void Awake()
        {
            Set();
        }

        /// <summary>
        /// Runs after Set has placed the pet, so this object trails wherever the chosen pet
        /// transform ends up.
        /// </summary>
        void Update()
        {
            //preset de los personajes
            if (LogConfiguration.instance != null && LogConfiguration.instance._Pet != null)
            {
                //global
                if (LogConfiguration.instance._Pet.pet == "cat") transform.position = cat.position;
                else if (LogConfiguration.instance._Pet.pet == "dog") transform.position = dog.position;
                else if (LogConfiguration.instance._Pet.pet == "bird") transform.position = bird.position;
                else if (LogConfiguration.instance._Pet.pet == "octopus") transform.position= ocotopues.position;
            }
        }

        /// <summary>
        /// Public so callers can snap the chosen pet back onto the player at any time, not only at
        /// Awake.
        /// </summary>
        public void Set()
        {
            //preset de los personajes
            if (LogConfiguration.instance != null && LogConfiguration.instance._Pet != null)
            {
                //global
                if (LogConfiguration.instance._Pet.pet == "cat")
                    cat.position = player.position;
                else if (LogConfiguration.instance._Pet.pet == "dog")
                    dog.position = player.position;
                else if (LogConfiguration.instance._Pet.pet == "bird")
                    bird.position = player.position;
                else if (LogConfiguration.instance._Pet.pet == "octopus")
                    ocotopues.position = player.position;
            }
        }
    }
}
