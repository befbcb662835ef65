/*
 * Drives the login screen's intro prompt and its remember-me option. Awake starts a looping colour
 * pulse on the prompt and registers a quit handler that writes fixed floats into the transition
 * materials. It also loads saved credentials into the LogIn component on the same GameObject and
 * adds a close-game action to ExitController, which OnDestroy removes. CloseInitialImage hides the
 * intro, and RememberAcount writes or blanks the stored email and password based on the toggle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Attributes;
using ExitController = City.ExitController;

namespace Login {
    public class UIManager : MonoBehaviour {
        [Title("Information", order = 0)]
        [Subtitle("Animated Text", 0, order = 1)]
        [Indent(1, order = 21)]
        [SerializeField] TextMeshProUGUI textPressToContinue;
        [Name("Initial Color", 1, order = 3)]
        [SerializeField] Color colorInitial;
        [Name(" Final Color", 1, order = 4)]
        [SerializeField] Color colorFinal;
        [Indent(1, order = 2)]
        [SerializeField] AnimationCurve curveChangeColor;
        
        [Subtitle("Transition", 0, order = 5)]
        [Indent(1, order = 6)] [SerializeField] RectTransform parentBackground;
        [Indent(1, order = 7)] [SerializeField] Sprite transparentBackground;
        [Indent(1, order = 8)] [SerializeField] RectTransform parentContent;

        /// <summary>
        /// Set by the first CloseInitialImage call and never cleared here, so the intro closes only
        /// once per instance.
        /// </summary>
        bool transition;

        [SerializeField] private Toggle rememberToggle;

        private LogIn loginManager;
        #region Functions
        private void OnDestroy()
        {
            ExitController.RemoveAction(ExitController.CloseGameWithSimpleAlert);
        }
        private void Awake() {
            PressToContinue();

            Material[] materials = Resources.LoadAll<Material>("Materials/Transitions");
            // The closure keeps the loaded array, so at quit each material under
            // Materials/Transitions has _Width, _Radius and _Alpha set to these values.
            Application.quitting += () => {
                for(int i=0;i<materials.Length;i++)
                {
                    materials[i].SetFloat("_Width", 3840);
                    materials[i].SetFloat("_Radius", 1);
                    materials[i].SetFloat("_Alpha", 1);
                }
            };

            loginManager = gameObject.GetComponent<LogIn>();
            // An empty stored email is what RememberAcount writes when the toggle is off, so it
            // clears the toggle. Any other stored email fills both fields and turns the toggle on.
            // With no key, the toggle keeps its scene value.
            if (PlayerPrefs.HasKey("email"))
            {
                if(PlayerPrefs.GetString("email") == "")
                {
                    rememberToggle.isOn = false;
                }
                else
                {
                    loginManager._EmailField = PlayerPrefs.GetString("email");
                    loginManager._PasswordField = PlayerPrefs.GetString("password");

                    rememberToggle.isOn = true;
                }
            }

            ExitController.AddAction(ExitController.CloseGameWithSimpleAlert);
        }

        public void OpenPanel(RectTransform objToOpen) {
            LeanTween.scale(objToOpen, Vector3.one, 0.25f);
        }
        public void ClosePanel(RectTransform objToClose) {
            LeanTween.scale(objToClose, Vector3.zero, 0.25f);
        }

        private void PressToContinue() {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                textPressToContinue.text = "Toca aquí para iniciar tu aventura...";
            }
            else
            {
                textPressToContinue.text = "Clic aquí para iniciar tu aventura...";
            }

            // Runs a 1.5 s colour change shaped by curveChangeColor and restarts itself on
            // completion while inInitialImage is true, giving a repeating pulse.
            LeanTween.value(textPressToContinue.gameObject, colorInitial, colorFinal, 1.5f)
                .setOnUpdate((Color val) => { textPressToContinue.color = val; })
                .setEase(curveChangeColor)
                .setOnComplete(()=> {
                    if (inInitialImage)
                        PressToContinue();
                });
        }
        /// <summary>
        /// Read by the pulse's completion callback; the pulse restarts only while this is true.
        /// </summary>
        bool inInitialImage = true;
        public void CloseInitialImage() {
            if (!transition)
            {
                transition = true;
                // The first callback swaps in the transparent sprite and hides every image under
                // parentContent; the second deactivates the background.
                Loading.LoadInverseTransition(parentBackground.GetComponent<Image>(), parentBackground.gameObject.GetComponent<Image>(), 2f,
                () => {
                    parentBackground.GetComponent<Image>().sprite = transparentBackground;

                    foreach (RectTransform image in parentContent) {
                        image.GetComponent<Image>().gameObject.SetActive(false);
                    }
                }, () => {
                    parentBackground.gameObject.SetActive(false);
                }
                );

                textPressToContinue.gameObject.SetActive(false); //Incluso cuando la transición acabe el texto se va a desactivar
            }
        }

        public void RememberAcount()
        {
            if (rememberToggle.isOn)
            {
                PlayerPrefs.SetString("email", loginManager._EmailField);
                PlayerPrefs.SetString("password", loginManager._PasswordField);
            }
            else
            {
                // Empty strings are written instead of deleting the keys, so the next Awake finds
                // the key and turns the toggle off.
                PlayerPrefs.SetString("email", "");
                PlayerPrefs.SetString("password", "");
            }
        }
        #endregion
    }
}
