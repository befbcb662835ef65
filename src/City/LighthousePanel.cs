/*
 * Runs the lighthouse interior panel: two question buttons that open a drag-and-drop question, a
 * craft button tied to the inventory, and a quit button. Each time the panel is enabled it
 * rebuilds the per-button state and registers a static callback. When a LighthousePopUpHandler
 * initialises, it becomes the current lighthouse, its question files are chosen by index, and the
 * buttons are raised or lowered to match its completion. Pressing a question button lowers it and
 * loads the next unanswered question. Closing the question panel records the result, and once
 * every button counts as completed the lighthouse is saved, the quit button appears and a banner
 * plays. Quitting notifies LighthouseManager and closes the popup two seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using Attributes;

namespace City
{
    public class LighthousePanel : MonoBehaviour
    {
        #region Private properties
        /// <summary>
        /// Length in seconds of each button drop tween and of the question panel scale tween.
        /// </summary>
        private const float BUTTON_ANIM_DURATION = 0.5f;
        /// <summary>
        /// Local Y distance that a question button sits below its resting height while it is
        /// pressed or completed.
        /// </summary>
        private const float BUTTON_ANIM_DISPLACEMENT = 30;
        #endregion

        #region Serialized fields
        [Header("Crafting")]
        [SerializeField]
        private Button craftButton;
        [SerializeField]
        private GameObject craftingPanel;
        [Header("Questions")]
        [SerializeField]
        private Button[] questionButtons = default;
        [SerializeField]
        private AnimationCurve qButtonEase;
        [SerializeField]
        private GameObject quitLighthouseBtn = default;
        [SerializeField]
        private RectTransform questionDragAndDrop = default;
        [SerializeField]
        private UIManager canvasCity = default;
        #endregion

        private string[] jsonNames;
        /// <summary>
        /// Per-button state keyed by the button. LighthouseBtnData is a struct, so every change
        /// must be written back into this dictionary to last.
        /// </summary>
        private System.Collections.Generic.Dictionary<Button, LighthouseBtnData> qButtonsData;
        /// <summary>
        /// The craft button keeps the state built with initPosY 0, because it never moves.
        /// </summary>
        private LighthouseBtnData cButtonData;
        private QuestionContainer qContainer;
        private Button _LastButtonPressed { get; set; }
        private LighthousePopUpHandler _CurrentLighthouse { get; set; }

        public bool _IsCompleted
        {
            get
            {
                return _CurrentLighthouse._IsCompleted;
            }
        }
        /// <summary>
        /// Static actions assigned by LighthouseManager. They are invoked when the player quits and
        /// when no question remains.
        /// </summary>
        public static System.Action<LighthousePanel> OnQuitingLighthouse;
        public static System.Action<LighthousePopUpHandler> OnSavingLighthouse;

        private void Awake()
        {
            AwakeSetUp();
        }
        private void Start()
        {
            StartSetUp();
        }
        /// <summary>
        /// Rebuilds button data from current layout; initPosY is captured on the first run and kept
        /// afterwards, so buttons must be at their resting height when this first runs.
        /// </summary>
        private void AwakeSetUp()
        {
            cButtonData = new LighthouseBtnData(craftButton.GetComponent<Image>(), craftButton.GetComponentInChildren<ParticleSystem>());
            System.Collections.Generic.Dictionary<Button, LighthouseBtnData> previousData = qButtonsData;
            qButtonsData = new System.Collections.Generic.Dictionary<Button, LighthouseBtnData>();
            qContainer = questionDragAndDrop.GetComponentInChildren<QuestionContainer>(true);
            for (int i = 0; i < questionButtons.Length; i++)
            {
                Button btn = questionButtons[i];
                // A height captured on an earlier run is reused. For example, a button lowered by
                // 30 keeps its original resting Y when the panel is re-enabled, not the lowered
                // one.
                float initPosY = previousData != null && previousData.ContainsKey(btn) ? previousData[btn].initPosY : ((RectTransform)btn.transform).localPosition.y;
                qButtonsData.Add(btn, new LighthouseBtnData(initPosY, btn.GetComponent<Image>(), btn.GetComponentInChildren<ParticleSystem>(), false));
            }
        }
        private void StartSetUp()
        {
            // Assigned rather than added, so only the most recently set-up panel receives the next
            // lighthouse initialisation.
            LighthousePopUpHandler.OnInitCallback = (LighthousePopUpHandler lighthouse) =>
            {
                _CurrentLighthouse = lighthouse;

                // This is undone in QuitLightHouse. The lighthouse's SetCompleted decides
                // completion from the number of answers.
                qContainer.OnAnswer += _CurrentLighthouse.SetCompleted;
                SetUpQuestions(lighthouse._Index);
                QuestionButtonsSetActive(!lighthouse._IsCompleted);
                // A completed lighthouse can be left through the exit action right away. Otherwise
                // an empty exit entry is pushed until every question is answered.
                if (lighthouse._IsCompleted)
                {
                    ExitController.AddAction(QuitLightHouse);
                }
                else
                {
                    ExitController.AddNone();
                }
                CraftButtonAutoSetActive();
            };
            // Removing before adding keeps a single subscription, even though both OnEnable and
            // Start run this setup on the first activation.
            DragDropContainer.OnAnsweringLighthouse -= CloseQuestionPanel;
            DragDropContainer.OnAnsweringLighthouse += CloseQuestionPanel;
            quitLighthouseBtn.GetComponent<Button>().onClick.RemoveListener(QuitLightHouse);
            quitLighthouseBtn.GetComponent<Button>().onClick.AddListener(QuitLightHouse);
        }

        private void OnEnable()
        {
            // This runs on every enable, so on the first activation the Awake and Start work is
            // done twice.
            AwakeSetUp();
            StartSetUp();
        }
        private void OnDisable()
        {
            quitLighthouseBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            DragDropContainer.OnAnsweringLighthouse -= CloseQuestionPanel;
        }
        private void QuitLightHouse()
        {
            qContainer.OnAnswer -= _CurrentLighthouse.SetCompleted;

            OnQuitingLighthouse?.Invoke(this);
            ExitController.RemoveAction(QuitLightHouse);
            ExitController.RemoveNone();
            // Unity's Invoke calls CloseLighthouse two seconds after the quit handler has started
            // the door movement.
            Invoke(nameof(CloseLighthouse), 2);
            FModAudioManager.FaroOut();
        }

        #region Questions behaviours

        /// <summary>
        /// Switch activate question choice buttons and deactivate quitLighthouseBtn
        /// </summary>
        /// <param name="setActive">Set buttons active </param>
        public void QuestionButtonsSetActive(bool setActive)
        {
            // The quit button is visible only while the question buttons are inactive.
            quitLighthouseBtn.SetActive(!setActive);
            foreach (Button btn in questionButtons)
            {
                RectTransform btnTransform = btn.transform as RectTransform;
                LighthouseBtnData data = qButtonsData[btn];

                data.image.raycastTarget = setActive;
                // Inactive buttons sit BUTTON_ANIM_DISPLACEMENT below their resting Y. For
                // example, initPosY 100 gives 70 when inactive and 100 when active.
                btnTransform.localPosition =
                    new Vector3(btnTransform.localPosition.x, qButtonsData[btn].initPosY - (setActive ? 0 : BUTTON_ANIM_DISPLACEMENT), btnTransform.localPosition.z);

                // Inactive buttons count as completed, so for a completed lighthouse
                // GetCurrentQuestionIndex finds no question left.
                data.isCompleted = !setActive;

                if (setActive) data.particle.Play();
                else data.particle.Stop();

                // The struct copy has to be written back, or the changes are lost.
                qButtonsData[btn] = data;
            }
        }
        /// <summary>
        /// Receive button pressed and look for the corresponding question and display it
        /// </summary>
        /// <param name="btn">Question Button</param>
        public void SelectQuestionButton(Button btn)
        {
            _LastButtonPressed = btn;
            LighthouseBtnData data = qButtonsData[btn];

            FModHandler.Play("event:/Tower/TowerBtn");

            LeanTween.moveLocalY(btn.gameObject, data.initPosY - BUTTON_ANIM_DISPLACEMENT, BUTTON_ANIM_DURATION)
                .setEase(qButtonEase);
            // Turning off raycasts blocks a second press on this button while its question is
            // open.
            data.image.raycastTarget = false;
            data.particle.Stop();

            // The index is the number of buttons already completed, so questions open in order
            // whichever button is pressed.
            int? Qindex = GetCurrentQuestionIndex();
            if (Qindex.HasValue)
            {
                TouchUtils.currentCanvas = canvasCity.GetComponent<Canvas>();
                questionDragAndDrop.gameObject.SetActive(true);
                questionDragAndDrop.localPosition = Vector3.zero;
                questionDragAndDrop.localScale = Vector3.zero;
                questionDragAndDrop.GetComponent<DragDropContainer>().SetOpen();
                // For example, with one button already completed Qindex is 1, so the second file
                // name is loaded.
                qContainer.LoadQuestion(jsonNames[Qindex.Value]);
                LeanTween.scale(questionDragAndDrop, Vector3.one, BUTTON_ANIM_DURATION).setIgnoreTimeScale(true);
            }
        }
        /// <summary>
        /// Get the indexes of the 2 json to use, depending on the Lighthouse index
        /// </summary>
        /// <param name="lightHouseIndex">Lighthouse Index</param>
        public void SetUpQuestions(int lightHouseIndex)
        {
            jsonNames = new string[2];
            // Indexes other than 0 and 1 leave both names empty.
            switch (lightHouseIndex)
            {
                // lighthouse 1 
                case 0:
                    jsonNames[0] = "Vertical/2_Los demás me perciben como";
                    jsonNames[1] = "Vertical/28_En el Bachillerato";
                    break;
                // lighthouse 2
                case 1:
                    jsonNames[0] = "Vertical/35_En el Colegio, me gusta y soy bueno para";
                    jsonNames[1] = "Vertical/41_En mi sitio de estudio";
                    break;
                default:
                    jsonNames[0] = "";
                    jsonNames[1] = "";
                    break;
            }
        }
        /// <summary>
        /// Get the question to display
        /// </summary>
        /// <returns>Question Index</returns>
        private int? GetCurrentQuestionIndex()
        {
            // Counts the completed buttons. A count below the number of file names is the next
            // question index; otherwise the result is null. Each call that finds none left invokes
            // OnSavingLighthouse. For example, two completed buttons against two names gives null
            // and fires the save.
            int? index = 0;
            foreach (Button btn in qButtonsData.Keys)
            {
                if (qButtonsData[btn].isCompleted)
                {
                    index++;
                }
            }
            int? result = index < jsonNames.Length ? index : null;
            if (!result.HasValue)
            {
                OnSavingLighthouse?.Invoke(_CurrentLighthouse);
            }
            return result;
        }
        /// <summary>
        /// Rebuilds the last pressed button's entry with isCompleted set, then passes the answers
        /// to the current lighthouse.
        /// </summary>
        private void SetQuestionAsCompleted(int[] answers)
        {
            foreach (Button btn in qButtonsData.Keys)
            {
                if (btn == _LastButtonPressed)
                {
                    LighthouseBtnData data = qButtonsData[btn];
                    qButtonsData[btn] = new LighthouseBtnData(data, true);
                }
            }
            _CurrentLighthouse.SetCompleted(answers);
        }
        /// <summary>
        /// Control the status of the question buttons
        /// If hasAnswered false, reseet the button 
        /// </summary>
        /// <param name="hasAnswered"></param>
        public void CloseQuestionPanel(bool hasAnswered)
        {
            // The result is recorded on the button pressed last, so SelectQuestionButton must have
            // run first.
            LighthouseBtnData data = qButtonsData[_LastButtonPressed];
            data.isCompleted = hasAnswered;
            qButtonsData[_LastButtonPressed] = data;

            if (!hasAnswered)
            {
                // An unanswered question sends the button back to its resting height and makes it
                // pressable again.
                LeanTween.moveLocalY(_LastButtonPressed.gameObject, data.initPosY, BUTTON_ANIM_DURATION)
                .setEase(qButtonEase);
                data.image.raycastTarget = true;
                data.particle.Play();
            }

            // When the last question has just been answered, this check also triggers the
            // lighthouse save through GetCurrentQuestionIndex.
            bool isAnyQButtonActive = GetCurrentQuestionIndex() != null;
            quitLighthouseBtn.SetActive(!isAnyQButtonActive);

            if (!isAnyQButtonActive)
            {
                Banners.BannerContainer._Instance.StartSequence("Lighthouse Answered");
                // Once all questions are done, the lighthouse can be left through the exit action
                // as well as the quit button.
                ExitController.AddAction(QuitLightHouse);
            }
        }
        #endregion

        #region Crafting behaviours
        /// <summary>
        /// Activate crafting panel
        /// </summary>
        public void SelectCraftButton()
        {
            craftingPanel.SetActive(true);
            craftingPanel.transform.localScale = Vector3.one;
            // The panel is activated and reset to full scale first, then reparented under this
            // panel.
            craftingPanel.transform.SetParent(transform);
        }

        /// <summary>
        /// Activate and deactive the crafting button. Begaviours automaticly associated whit the inventory. 
        /// </summary>
        public void CraftButtonAutoSetActive()
        {
            // The craft button glows and takes clicks only while the inventory holds at least one
            // item.
            if (Craft.Inventory.instance.Count > 0)
            {
                cButtonData.particle.Play();
                cButtonData.image.raycastTarget = true;
            }
            else
            {
                cButtonData.particle.Stop();
                cButtonData.image.raycastTarget = false;
            }
        }
        #endregion
        public void CloseLighthouse()
        {
            // If the reward popup is still open, only the popup is hidden and character movement
            // is left unchanged.
            if (!QuestionRewardPopup._IsOpen)
            {
                canvasCity.HidePopUp();
                FindObjectOfType<CharacterMovement>().enabled = true;
            }
            else
                canvasCity.JustHidePopUp(false);
        }
    }

    /// <summary>
    /// State for one lighthouse button: its image, its particle effect, its resting local Y and
    /// whether it counts as completed.
    /// </summary>
    public struct LighthouseBtnData
    {
        public Image image;
        public float initPosY;
        public bool isCompleted;
        public ParticleSystem particle;

        public LighthouseBtnData(float initPosY, Image image, ParticleSystem particle, bool isCompleted)
        {
            this.image = image;
            this.initPosY = initPosY;
            this.particle = particle;
            this.isCompleted = isCompleted;
        }
        /// <summary>
        /// Used for the craft button, which never moves, so initPosY stays 0.
        /// </summary>
        public LighthouseBtnData(Image image, ParticleSystem particle)
        {
            this.image = image;
            this.particle = particle;
            this.initPosY = 0;
            this.isCompleted = false;
        }
        /// <summary>
        /// Copies an existing state and replaces only the completion flag.
        /// </summary>
        public LighthouseBtnData(LighthouseBtnData data, bool isCompleted)
        {
            this.isCompleted = isCompleted;
            this.image = data.image;
            this.particle = data.particle;
            this.initPosY = data.initPosY;
        }
    }
}
