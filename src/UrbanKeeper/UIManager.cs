/*
 * Chooses the desktop or mobile lives container, instructions panel, timer panel and count text in
 * Awake by SystemInfo.deviceType. It then binds the inspector-set instructions and timer modules
 * to the chosen panels, replaces them with newly constructed instances and enlists both. The lives
 * count exists only as which children of the chosen container are active.
 */
using Attributes;
using TMPro;
using UnityEngine;

namespace UrbanKeeper
{
    public class UIManager : MinigameUIManager
    {
        #region PROPERTIES
        public int _Lifes
        {
            get
            {
                int lifesCount = 0;

                // Counts active children, e.g. three of five active gives 3.
                for (int i = 0; i < lifes.childCount; i++)
                {
                    if (lifes.GetChild(i).gameObject.activeSelf) lifesCount++;
                }
                return lifesCount;
            }

            set
            {
                // Activates the first value children and deactivates the rest, e.g. 2 of 4 leaves
                // children 0 and 1 on; value must not exceed the child count, since GetChild is
                // called for each index below it, and a negative value changes nothing.
                for (int i = 0; i < value; i++)
                {
                    Transform currentLife = lifes.GetChild(i);
                    if (currentLife != null && currentLife.gameObject.activeSelf == false)
                    {
                        currentLife.gameObject.SetActive(true);
                    }
                }
                if (value >= 0)
                    for (int i = value; i < lifes.childCount; i++)
                    {
                        GameObject currentLife = lifes.GetChild(i).gameObject;
                        if (currentLife.gameObject.activeSelf == true)
                        {
                            currentLife.gameObject.SetActive(false);
                        }
                    }
            }
        }

        public TextMeshProUGUI _CountTxt { get { return countTxt; } }

        public RectTransform _Instructions { get { return instructions; } }

        #endregion

        #region SERIALIZE VARIABLES

        #region LIFES
        [Foldout("Lifes")]
        [Name("PC")][SerializeField] private RectTransform pcLifes;

        [Foldout("Lifes")]
        [Name("Mobile")][SerializeField] private RectTransform mobileLifes;

        private RectTransform lifes;
        #endregion

        #region COMPONENTS
        private TimerPanel timerPanel;

        [Foldout("Components")]
        [SerializeField] private TimerPanel pcTimerPanel;

        [Foldout("Components")]
        [SerializeField] private TimerPanel mobileTimerPanel;

        private TextMeshProUGUI countTxt;


        [Foldout("Components/Count")]
        [Name("PC")][SerializeField] private TextMeshProUGUI pcCountTxt;

        [Foldout("Components/Count")]
        [Name("Mobile")][SerializeField] private TextMeshProUGUI mobileCountTxt;
        #endregion

        #region MODULES
        [Foldout("Modules")][SerializeField] private InstructionsModule instructionsModule;
        private RectTransform instructions;

        [Foldout("Modules/Instructions")]
        [SerializeField] private RectTransform pcInstructions;
        [Foldout("Modules/Instructions")]
        [SerializeField] private RectTransform mobileInstructions;



        [Foldout("Modules")][SerializeField] private TimerModule timerModule;
        #endregion
        #endregion

        void Awake()
        {
            // Any device type other than Desktop uses the mobile set.
            if (SystemInfo.deviceType == DeviceType.Desktop)
            {
                lifes = pcLifes;
                instructions = pcInstructions;
                timerPanel = pcTimerPanel;
                countTxt = pcCountTxt;
            }
            else
            {
                lifes = mobileLifes;
                instructions = mobileInstructions;
                timerPanel = mobileTimerPanel;
                countTxt = mobileCountTxt;
            }

            // The chosen panel is set on the inspector-configured module, which is then passed
            // with a name to a constructor whose result replaces the field.
            instructionsModule._Panel = instructions;
            instructionsModule = new InstructionsModule("Instructions Module", instructionsModule);


            timerModule._Panel = timerPanel;
            timerModule = new TimerModule("Timer Module", timerModule);


            EnlistModules(instructionsModule, timerModule);
        }

        /// <summary>
        /// Both overrides are empty, so the base SetUp and Initialize are not run for this manager.
        /// </summary>
        public override void SetUp()
        {
        }

        public override void Initialize()
        {
        }
    }

}
