using UnityEngine;
using UnityEngine.UI;
using Banners;

namespace Tutorial
{
    /// <summary>
    /// Runs the tutorial scene: the intro cinematic chosen by character type, the coin actions and
    /// the move to the city.
    /// </summary>
    public class UIManagerTutorial : MonoBehaviour, ICharacterSuscribe
    {
        #region Vars
        [SerializeField] ManagerCinematics managerCinematics = default;

        //--PRIVATE--

        // Parte general del UI
        City.UIManager uimanagerGeneral;

        private GameObject myTutorialPopUpHandler;

        Button btnClaim;

        Character character; // El personaje
        #endregion

        public System.Action OnActiveMovement { get; set; } // Método que se llamará cuando se active el movimiento del personaje
        public System.Action OnUnactiveMovement { get; set; } // Métdo que se llamará cuando se desactive el movimiento del personaje

        #region Propierties
        public GameObject PmyTutorialPopUpHandler { get => myTutorialPopUpHandler; set => myTutorialPopUpHandler = value; }
        public City.UIManager _UIManagerGeneral { get => uimanagerGeneral; }
        #endregion

        #region Methods
        private void Awake()
        {
            //Cinemática de inicio de aventura
            character = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
            // Every case plays the same render texture and music; only the clip changes, and the
            // default case falls back to the robot clip.
            switch (character.Ptype)
            {
                case Character.Type.boy:
                    managerCinematics.SetVideoAndPlay(Resources.Load<UnityEngine.Video.VideoClip>("Videos/1-IntroBoy"), Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture"), false, false, false, false, 1f, "event:/MUSICAS/MusicaCinematicaInicio");
                    break;
                case Character.Type.girl:
                    managerCinematics.SetVideoAndPlay(Resources.Load<UnityEngine.Video.VideoClip>("Videos/1-IntroGirl"), Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture"), false, false, false, false, 1f, "event:/MUSICAS/MusicaCinematicaInicio");
                    break;
                case Character.Type.robot:
                    managerCinematics.SetVideoAndPlay(Resources.Load<UnityEngine.Video.VideoClip>("Videos/1-IntroRobot"), Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture"), false, false, false, false, 1f, "event:/MUSICAS/MusicaCinematicaInicio");
                    break;
                default:
                    managerCinematics.SetVideoAndPlay(Resources.Load<UnityEngine.Video.VideoClip>("Videos/1-IntroRobot"), Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture"), false, false, false, false, 1f, "event:/MUSICAS/MusicaCinematicaInicio");
                    break;
            }

            uimanagerGeneral = transform.GetComponent<City.UIManager>();
            // Looks the claim button up by name, so the scene object must be called
            // "BtnClaimMoney".
            btnClaim = transform.Q<Button>("BtnClaimMoney");
        }

        void Start()
        {
            // Se le añade la función de de que lo primero que tiene que hacer es el pop-up final de cierre del juego
            City.ExitController.AddAction(City.ExitController.CloseGameWithSimpleAlert);
        }

        void OnDestroy()
        {
            // Si se destruye se le quita a esto
            City.ExitController.RemoveAction(City.ExitController.CloseGameWithSimpleAlert);
        }

        // Method that Transports the Player to the City
        public void TransportToCity()
        {
            // The trip costs 80 coins. With 100 coins the player leaves with 20; with 79 the Not
            // Enough Money banner shows instead.
            if (Money.Pinstance.Pmoney >= 80)
            {
                //cuando el dinero se gaste o no se muevas de la ciudad, es que sse habrán cumplido los objetivos del prólogo tutorial
                Money.Pinstance.Pmoney -= 80;

                //si se guarda en la web, se marca el tutorial como completado y se guarda
                if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
                {
                    GameData.Current._Tutorial = true;
                    // The scene change does not wait for either callback.
                    GameData.Save(() => { Debug.Log("Saved"); }, () => { Debug.Log("Not Saved"); }, false);
                }
                Resources.Load<SceneRedirector>("Scene Redirector").ToUlumina1();
            }
            else
            {
                BannerContainer._Instance.SetUnfocus("Not Enough Money", 0, false);
                BannerContainer._Instance.StartSequence("Not Enough Money");
            }
        }

        // Method to spend Money
        // He put both buttons to one just for simplicity, only testing
        #region Money
        public void SpendMoney()
        {
            // Costs 5 coins and does nothing if the player has fewer.
            if (Money.Pinstance.Pmoney >= 5)
            {
                Money.Pinstance.Pmoney -= 5;
                uimanagerGeneral.UpdateMoney();
            }
        }

        public void PlusCoins()
        {
            // Se le añaden 20 monedas
            Money.Pinstance.TrySave(20, () =>
            {
                //actualizar UI
                uimanagerGeneral.UpdateMoney();

                // Se pone a true el primer claim y se pone el botón en no interactuable
                PmyTutorialPopUpHandler.GetComponent<TutorialPopUpHandler>().PfirstClaim = true;
                btnClaim.interactable = false;

                // Se esconde el pop-up
                uimanagerGeneral.HidePopUp();
            }, null);
        }
        #endregion

        public void ClosePnaelAdver(GameObject objToUnactive)
        {
            // Cerrar el el panel de pregunta de adver
            objToUnactive.transform.GetChild(0).transform.LeanScale(Vector3.zero, 0.3f).setEaseInExpo().setOnComplete(() =>
            {
                // Sets the scale to zero on the root, while the tween only scaled the first child.
                objToUnactive.GetComponent<RectTransform>().localScale = Vector3.zero;
                // Se llama a las funciones para desbloquear el movimiento del jugador
                OnActiveMovement?.Invoke();
                // Movement is unlocked only after the close animation has finished.
                City.ExitController.RemoveNone();
            });
        }
        #endregion
    }
}
