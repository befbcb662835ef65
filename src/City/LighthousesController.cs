/*
 * Keeps the lighthouses under this object paired with their off objects, and lights either all of
 * them or only the completed ones on request. On Awake it loads completion data. With web saving,
 * each lighthouse gets the save entry whose index matches its own; otherwise each lighthouse gets
 * an incomplete record for its own index. Saving a completed lighthouse grows the completed array
 * to fit its index, stores a completed entry, writes the array back to GameData, lowers the stored
 * light amount by one and saves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace City
{
    public class LighthousesController : MonoBehaviour
    {
        LighthouseData[] dataCompletedLighthouses;
        private Dictionary<LighthousePopUpHandler, LighthouseOff> houses;
        /// <summary>
        /// Each access rebuilds the dictionary by scanning the children again, so the keys always
        /// reflect the current hierarchy.
        /// </summary>
        public Dictionary<LighthousePopUpHandler, LighthouseOff>.KeyCollection _HousesOn
        {
            get
            {
                return GetAllLighthouses().Keys;
            }
        }

        #region Core methods
        private void Awake()
        {
            GetAllLighthouses();
            LoadData();
        }
        private void Start()
        {
        }

        private void OnEnable()
        {
        }
        #endregion

        #region Controller methods
        /// <summary>
        /// Control all the Lighthouse in the scene
        /// </summary>
        private Dictionary<LighthousePopUpHandler, LighthouseOff> GetAllLighthouses()
        {
            houses = new Dictionary<LighthousePopUpHandler, LighthouseOff>();
            // Inactive children are included, so lighthouses that are switched off still take
            // part.
            LighthousePopUpHandler[] childs = GetComponentsInChildren<LighthousePopUpHandler>(true);

            for (int i = 0; i < childs.Length; i++)
                houses.Add(childs[i], childs[i].transform.parent.GetComponentInChildren<LighthouseOff>(true));

            return houses;
        }
        public void LightAllHouses()
        {
            foreach (LighthousePopUpHandler lighthouse in _HousesOn)
            {
                lighthouse.gameObject.SetActive(true);
                // A lit lighthouse hides its off object, and the reverse.
                houses[lighthouse].gameObject.SetActive(false);

            }
        }

        /// <summary>
        /// Light only those LightHouses that have already been completed
        /// </summary>
        public void LightCompletedHousesOnly()
        {
            foreach (LighthousePopUpHandler lighthouse in _HousesOn)
            {
                lighthouse.gameObject.SetActive(lighthouse._IsCompleted);
                houses[lighthouse].gameObject.SetActive(!lighthouse._IsCompleted);
            }
        }
        /// <summary>
        /// Load the LightHouse's data if it already exit, so far only works with web build
        /// </summary>
        private void LoadData()
        {
            Configuration cfgOnLoad = Resources.Load<Configuration>("Configuration");

            if (cfgOnLoad.Psave == Configuration.Save.web)
            {
                dataCompletedLighthouses = GameData.Current._DataCompletedLighthouses;

                foreach (LighthousePopUpHandler lighthouse in _HousesOn)
                {
                    for (int i = 0; i < dataCompletedLighthouses.Length; i++)
                    {
                        // A null slot is treated as incomplete data for that slot's index. For
                        // example, a save of [null, completed(1)] gives lighthouse 0 an incomplete
                        // record and lighthouse 1 a completed one.
                        LighthouseData data = dataCompletedLighthouses[i] ?? new LighthouseData(i, false);

                        if (lighthouse._Index == data.index)
                        {
                            lighthouse.SetData(data);
                        }
                    }
                }
            }
            else
            {
                // Without web saving the completed array starts empty, and SaveCompletedLighthouse
                // grows it on the first save.
                dataCompletedLighthouses = new LighthouseData[0];
                foreach (LighthousePopUpHandler lighthouse in _HousesOn)
                {
                    // Every lighthouse gets incomplete data matching its own serialized index.
                    for (int i = 0; i < _HousesOn.Count; i++)
                    {
                        if (lighthouse._Index == i)
                            lighthouse.SetData(new LighthouseData(i, false));
                    }
                }
            }
        }
        public void SaveCompletedLighthouse(LighthousePopUpHandler lighthouse)
        {
            #region Extend Array
            // The array grows to index + 1 and keeps the old entries. For example, length 0 with
            // index 1 gives a length-2 array whose slot 0 stays null.
            if (lighthouse._Index >= dataCompletedLighthouses.Length)
            {
                LighthouseData[] temp = dataCompletedLighthouses;
                dataCompletedLighthouses = new LighthouseData[lighthouse._Index + 1];
                for (int i = 0; i < temp.Length; i++)
                    dataCompletedLighthouses[i] = temp[i];
            }
            #endregion
            dataCompletedLighthouses[lighthouse._Index] = new LighthouseData(lighthouse._Index, true);


            // The whole array is written back to GameData, replacing the stored one.
            GameData.Current._DataCompletedLighthouses = dataCompletedLighthouses;

            float lightAmount = GameData.Current._LightAmount;
            // The stored light amount drops by one for each completed lighthouse that is saved.
            GameData.Current._LightAmount = lightAmount - 1;
            lightAmount = GameData.Current._LightAmount;
            GameData.Save();
        }
        #endregion
    }
}
