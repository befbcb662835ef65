using UnityEngine;
using UnityEngine.UI;
using Banners;

/// <summary>
/// Descripción: Este script da la instrucción de que el botón de abajo a la izquierda es de las acciones
/// que se pueden realizar (a parte de la de las pegatinas en los portales) y que lo usen.
/// </summary>
namespace Tutorial
{
    /// <summary>
    /// One-shot trigger that shows the action-button banner after any cinematic that is playing has
    /// finished.
    /// </summary>
    public class InstructionSchedueleAction : MonoBehaviour, ICharacterSuscribe
    {
        [SerializeField] PopupHandler questionPoint = default;
        [SerializeField] Button actionButton = default;
        public System.Action OnActiveMovement { get; set; }
        public System.Action OnUnactiveMovement { get; set; }

        public static InstructionSchedueleAction _Instance { get; private set; }
        ManagerCinematics cinematics;

        private void Awake()
        {
            // A duplicate destroys its own object but still overwrites _Instance.
            if (_Instance != null) Destroy(gameObject);
            _Instance = this;
            cinematics = FindObjectOfType<ManagerCinematics>();
        }

        public void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player")
            {
                //si hay una cinemática en reproducción, hay que esperar a que acabe para mostrarlo
                if (cinematics.IsPlaying) ManagerCinematics.OnFinish += CallBanner;
                else CallBanner();
                // Destroying the object does not remove the static OnFinish handler, so CallBanner
                // can still fire afterwards.
                Destroy(transform.gameObject);
            }
        }
        void CallBanner()
        {
            OnUnactiveMovement?.Invoke();
            //mostrar el banner del botón de acciones
            BannerContainer._Instance.SetInfo("One Banner", 0, "Si quieres interactuar con los elementos del juego recuerda que este botón <sprite=1> te puede ayudar.",
            TypePose.instruction1, BannerType.Little, null, OnActiveMovement, autoStart: true);
            // Unsubscribes itself so the banner is shown only once.
            ManagerCinematics.OnFinish -= CallBanner;
        }
        public void ActivateQuestion()
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            questionPoint.OnTriggerEnter(player.GetComponent<Collider>());
            actionButton.onClick.Invoke();
        }
    }
}
