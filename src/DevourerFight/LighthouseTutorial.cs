using Banners;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DevourerFight
{
    /// <summary>
    /// Clase que controla el tutorial del faro
    /// </summary>
    public class LighthouseTutorial : CityTutorial, ICharacterSuscribe
    {
        #region CONSTS
        /// <summary>
        /// Tiempo para que comience la animacion del faro
        /// </summary>
        private const float BEGIN_WAIT = 1.5f;
        /// <summary>
        /// Tiempo para que aparezca el banner
        /// </summary>
        private const float BANNER_WAIT = 1.75f;
        /// <summary>
        /// Tiempo para que termine de activarse la linterna
        /// </summary>
        private const float END_WAIT = .75f;
        #endregion

        #region EVENTS
        /// <summary>
        /// Desactiva del todo el UI
        /// </summary>
        public static Action OnUnfillBar;
        #endregion

        #region FIELD & PROPERTIES
        /// <summary>
        /// Manager en el mapa para mostrar el dinero recibido
        /// </summary>
        [SerializeField] private City.UIManager uiManager;
        /// <summary>
        /// Bote de inicio
        /// </summary>
        [SerializeField] private GameObject hud;
        /// <summary>
        /// Padre del hud de las aguas
        /// </summary>
        [SerializeField] private Transform inGameHUD;
        /// <summary>
        /// Representacion visual de carga
        /// </summary>
        [SerializeField] GameObject bar;
        /// <summary>
        /// Barra de carga del faro
        /// </summary>
        [SerializeField] private Image barTutorial;
        /// <summary>
        /// Particles turned on when the banner sequence starts.
        /// </summary>
        [SerializeField] private GameObject shineParticles;
        /// <summary>
        /// Animator del faro
        /// </summary>
        private Animator anim;

        /// <summary>
        /// Accion para activar la capacidad del personaje a moverse
        /// </summary>
        public Action OnActiveMovement { get; set; }
        /// <summary>
        /// Accion para desactivar la capacidad del personaje a moverse
        /// </summary>
        public Action OnUnactiveMovement { get; set; }
        /// <summary>
        /// Duracion de la animacion del faro
        /// </summary>
        public float _EndDuration { get { return anim.GetCurrentAnimatorStateInfo(0).length + END_WAIT; } }
        #endregion

        #region START
        /// <summary>
        /// Inicializacion del tutorial del faro
        /// </summary>
        private void Start()
        {
            // anim must be set before End runs, because _EndDuration and EndCoroutine read it.
            anim = GetComponent<Animator>();

            // The tutorial starts hidden. Begin shows it again.
            gameObject.SetActive(false);
            shineParticles.SetActive(false);

            // Old callbacks on banners 2 and 3 are cleared before new ones are added, so End and
            // EndSequency are not registered twice when the scene reloads.
            BannerContainer._Instance.CleanAllCallbacks("Tutorial Faro", 2);
            BannerContainer._Instance.CleanAllCallbacks("Tutorial Faro", 3);

            BannerContainer._Instance.SetCallback("Tutorial Faro", 2, End, false);
            BannerContainer._Instance.SetCallback("Tutorial Faro", 3, EndSequency, false);
        }

        #endregion

        #region BEGIN METHODS
        /// <summary>
        /// Activa el comienzo de la carga del faro
        /// </summary>
        public override void Begin()
        {
            //Desactiva al personaje
            City.ExitController.AddNone();
            // Movement and exits are locked here. EndSequency unlocks movement again.
            OnUnactiveMovement?.Invoke();

            gameObject.SetActive(true);
            // The tutorial object is shown at double scale.
            transform.localScale = Vector3.one * 2;

            StartCoroutine(BeginCoroutine());
        }
        /// <summary>
        /// Sequencia para comenzar el juego
        /// </summary>
        public override IEnumerator BeginCoroutine()
        {
            City.FocusObjectUI.instance.FocusUI(true);

            yield return new WaitForSeconds(BEGIN_WAIT);
            // Reset the bar so the tween fills it from empty over BEGIN_WAIT, which is 1.5 s.
            barTutorial.fillAmount = 0f;

            LeanTween.value(barTutorial.gameObject, 0, 1f, BEGIN_WAIT).setOnUpdate((float value) =>
            {
                barTutorial.fillAmount = value;
            });


            //IMPORTANTE QUE ESTE EN ESPAÑOL. NO ES COMO LOS LECTORES DE TEXTO
            FModHandler.Play("event:/UserInteface/FillBar");
            // The banners start 1.75 s after the fill begins, 0.25 s after the bar is full.
            yield return new WaitForSeconds(BANNER_WAIT);
            shineParticles.SetActive(true);
            BannerContainer._Instance.StartSequence("Tutorial Faro");
        }
        #endregion

        #region END METHODS
        /// <summary>
        /// Arranca la corutina para lanzar el faro
        /// </summary>
        public override void End()
        {
            StartCoroutine(EndCoroutine());
        }
        /// <summary>
        /// Activa la animacion del faro
        /// </summary>
        /// <returns></returns>
        public override IEnumerator EndCoroutine()
        {
            // The charge bar is hidden while the beam plays.
            bar.SetActive(false);
            yield return new WaitForSeconds(END_WAIT);
            anim.SetTrigger("Activate");
            FModHandler.Play("event:/UserInteface/Sweep");

            // This logs the state length in the same frame as SetTrigger, so it may still be the
            // length of the previous state.
            Debug.Log($"Tiempo de la animación del faro {anim.GetCurrentAnimatorStateInfo(0).length}");

            // The wait takes the current state length at this moment, which may not yet be the
            // Activate state.
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length);
            City.FocusObjectUI.instance.UnFocusUI(true, false);

            foreach (Transform hudChild in inGameHUD)
            {
                // Each HUD child bounces back to its own x scale, used on all three axes. A child
                // with scale 2 grows from 0 to 2 over 1 s.
                float localScale = hudChild.localScale.x;

                hudChild.localScale = Vector3.zero;
                LeanTween.scale(hudChild.gameObject, Vector3.one * localScale, 1).setEaseOutBounce();
            }

            MonoBehaviourSingleton<QuestionVfx>.Instance.ShowVfx();
            uiManager.UpdateMoney();
            // The bar is filled through uiManager without animation before it is shown again.
            SetFillbarFull();

            bar.SetActive(true);

            // This wait is the animation length plus 0.75 s, and only then does the next banner
            // appear.
            yield return new WaitForSeconds(_EndDuration);
            BannerContainer._Instance.NextBanner("Tutorial Faro");
        }
        #endregion

        #region FULLBAR
        /// <summary>
        /// Llena la bar al máximo sin efecto
        /// </summary>
        public void SetFillbarFull()
        {
            // Fills the bar through uiManager, with no tween or sound.
            uiManager.FillBarCompletely();
             

        }

        /// <summary>
        /// Metodo que sirve para terminar el tutorial
        /// </summary>
        public void EndSequency()
        {
            OnActiveMovement?.Invoke();
            // Listeners are cleared after firing so they run only once and are not kept past the
            // tutorial.
            OnUnfillBar?.Invoke();
            OnUnfillBar = null;
            FModHandler.Play("event:/UserInteface/EmptyBar");
            // Questions load only after movement is restored and the bar is emptied.
            Question21.instance.ChargeQuestions();
        }
        #endregion
    }
}
