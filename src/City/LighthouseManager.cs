/*
 * Links the city lighthouses to the light bar. Awake finds the player, the city UIManager and the
 * AscensorManager by tag, and subscribes to the bar-full event so that every lighthouse lights up.
 * Start routes the static LighthousePanel quit and save actions to this manager and then dims any
 * lighthouse not yet completed. Quitting a lighthouse starts the door coroutine, unfills the bar
 * and checks the lighthouse state again. Saving flags the bar to unfill and stores the completion
 * through the LighthousesController.
 */
using UnityEngine;
using static City.UIManager;

namespace City
{
    public class LighthouseManager : MonoBehaviour
    {
        #region Serialized fields
        [Attributes.Title("Character")]
        [SerializeField]
        private LighthousesController lighthousesParent;

        #endregion

        #region Private properties
        private GameObject player;
        private UIManager uimanagerCity;
        AscensorManager ascensorManager;
        #endregion
        public GameObject Pplayer
        {
            get
            {
                return player;
            }

            set
            {
                player = value;
            }
        }

        #region Called methods
        private void Awake()
        {
            Pplayer = GameObject.FindGameObjectWithTag("Player");
            uimanagerCity = GameObject.FindGameObjectWithTag("Canvas City").GetComponent<UIManager>();
            ascensorManager = GameObject.FindGameObjectWithTag("Faro Pop Up").GetComponent<AscensorManager>();
            uimanagerCity.OnBarFull += ChangeFaroToOn;
        }
        private void Start()
        {
            // These are plain assignments, so any earlier handler is replaced and only this
            // manager receives the panel events.
            LighthousePanel.OnQuitingLighthouse = (LighthousePanel lPanel) => QuitingLighthouse(lPanel);
            LighthousePanel.OnSavingLighthouse = (LighthousePopUpHandler lPopUp) => SavingLighthouse(lPopUp);

            FModAudioManager.CityIn();
            ChangeFaroToOff();
        }

        private void OnDisable()
        {
            uimanagerCity.OnBarFull -= ChangeFaroToOn;
            FModAudioManager.CityOut();
        }
        #endregion

        #region Controller methods
        /// <summary>
        /// Call the controller for return them back to active 
        /// </summary>
        public void ChangeFaroToOn()
        {
            lighthousesParent.LightAllHouses();
        }
        /// <summary>
        /// Call the controller for hide all Lighthouses just before the sun bar is completely 
        /// </summary>
        public void ChangeFaroToOff()
        {

            // While the bar is below full, only completed lighthouses stay lit and the others show
            // their off object.
            if (uimanagerCity._FillBarModule._CurrentLightAmount < 1f)
                lighthousesParent.LightCompletedHousesOnly();

            LighthouseData[] lighData = GameData.Current._DataCompletedLighthouses;
            int current = 0;

            // The bar fills only when the save holds exactly two entries and both are non-null and
            // completed. For example, {completed, null} gives current 1, so nothing is filled.
            if (lighData.Length == 2)
            {
                for (int i = 0; i < lighData.Length; i++)
                {
                    if (lighData[i] != null && lighData[i].isCompleted == true)
                        current++;
                }

                if (current == lighData.Length)
                    uimanagerCity._FillBarModule.FillAllBars();
            }
        }
        /// <summary>
        /// Call when the player press the quit button of a lighthouse
        /// </summary>
        /// <param name="lPanel">The lighthouse panel being closed</param>
        public void QuitingLighthouse(LighthousePanel lPanel)
        {
            StartCoroutine(ascensorManager.MoveFrontalDoors(0, lPanel, false));
            uimanagerCity._FillBarModule.UnfillLightBar();
            ChangeFaroToOff();
        }

        /// <summary>
        /// Call this script when it completes a lighthouse
        /// </summary>
        /// <param name="lPopUp">The lighthouse to be completed</param>
        public void SavingLighthouse(LighthousePopUpHandler lPopUp)
        {
            // The flag is set before the save, and the save lowers the stored light amount by one.
            uimanagerCity._FillBarModule.hasToUnfill = true;
            lighthousesParent.SaveCompletedLighthouse(lPopUp);
        }
        #endregion
    }
}
