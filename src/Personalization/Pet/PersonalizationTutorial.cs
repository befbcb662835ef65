using Banners;
using UnityEngine;

namespace Personalization.Pet
{
    /// <summary>
    /// Contiene la lógica para gestionar la secuencia de banners del tutorial
    /// del juego "Personalization" y controlar la activación de sus objetos
    /// en cada paso de la misma.
    /// </summary>
    public class PersonalizationTutorial : MonoBehaviour
    {

        [SerializeField] private GameObject
            feedBtn,
            foodPanel,
            washBtn,
            spongePanel,
            scrollBtn,
            saveBtn;

        /// <summary>
        /// Se llama cuando se inicia la ejecución de la escena.
        /// </summary>
        void Start()
        {
            // Only the web save mode gates the tutorial on the visited flag; other save modes run
            // the sequence on every scene start.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                if (GameData.Current._PetVisited) return;
                // The flag is set before the sequence runs, so leaving mid-tutorial does not show
                // it again in web mode.
                GameData.Current._PetVisited = true;
            }

            SetSequence();
        }

        /// <summary>
        /// Se encarga de conservar solamente la activación de los
        /// elementos que son necesarios para el paso en turno del
        /// tutorial por medio del método "Toggle".
        /// </summary>
        private void SetSequence()
        {
            // Everything starts hidden so the first banner is shown with no interactive element
            // available.
            Toggle(false, false, false, false, false, false);

            // Muestra el botón para alimentar a la mascota después del banner #1.
            BannerContainer._Instance.SetCallback("Tutorial Pets", 1, () =>
            {
                Toggle(true, false, false, false, false, false);

                // The handler is replaced, not added to, so only the latest step's callback
                // advances the banners.
                PersonalizationManager.OnFeedFinished = () =>
                {
                    BannerContainer._Instance.NextBanner("Tutorial Pets");
                };
            },
            true);

            // Muestra el botón de lavado después del banner #2.
            BannerContainer._Instance.SetCallback("Tutorial Pets", 2, () =>
            {
                Toggle(false, false, true, false, false, false);

                // Sponge clears this handler after invoking it once, so the banner advances on the
                // first release of the sponge only.
                Sponge.OnWashEnd = () =>
                {
                    BannerContainer._Instance.NextBanner("Tutorial Pets");
                };

            },
            true);

            // Muestra el botón para cerrar el panel de mascotas después del banner #3.
            BannerContainer._Instance.SetCallback("Tutorial Pets", 3, () =>
            {
                Toggle(false, false, false, false, true, false);

                PersonalizationManager.OnClosePets = () =>
                {
                    BannerContainer._Instance.NextBanner("Tutorial Pets");
                };

            },
            true);

            // Muestra los botones de alimentar, lavar, girar y guardar al salir del banner #4.
            BannerContainer._Instance.SetOutputMethod("Tutorial Pets", 4, null,
            () =>
            {
                // Final layout enables feed, wash, scroll and save, while the food and sponge
                // panels stay hidden until their buttons are used.
                Toggle(true,false, true, false, true, true);
            });

            // Callbacks must be registered before the sequence starts, or the first banner's
            // callback would be missed.
            BannerContainer._Instance.StartSequence("Tutorial Pets");

        }

        /// <summary>
        /// Recibe el estado en el que deberán de encontrarse los elementos
        /// que se muestran al usuario para interactuar dentro del tutorial y
        /// activa/desactiva a cada uno de ellos.
        /// </summary>
        /// <param name="fe"> Estado del botón "Feed". </param>
        /// <param name="fo"> Estado del panel de alimentación. </param>
        /// <param name="wa"> Estado del botón "Wash". </param>
        /// <param name="sp"> Estado de la esponja. </param>
        /// <param name="sc"> Estado del botón "Scroll". </param>
        /// <param name="sv"> Estado del botón "Save". </param>
        private void Toggle(bool fe, bool fo, bool wa, bool sp, bool sc, bool sv)
        {
            // Argument order must match the parameter list: feed, food, wash, sponge, scroll,
            // save.
            feedBtn.SetActive(fe);
            foodPanel.SetActive(fo);
            washBtn.SetActive(wa);
            spongePanel.SetActive(sp);
            scrollBtn.SetActive(sc);
            saveBtn.SetActive(sv);
        }

    }

}
