/*
 * Popup handler for one lighthouse, identified by a serialized index that saved data can
 * overwrite. When its popup initialises it announces itself through the static OnInitCallback,
 * which LighthousePanel uses to bind to it. For an incomplete lighthouse it then sets the question
 * paths and ids on the AscensorManager and loads the first question. For a completed one it mutes
 * the city objects bus, freezes character movement and opens the frontal doors. SetCompleted
 * receives answer arrays and marks the lighthouse completed only when four answers arrive.
 */
using System;
using UnityEngine;

namespace City
{
    public class LighthousePopUpHandler : PopupHandler
    {
        #region Serialized fields
        [SerializeField]
        private int index;
        #endregion

        private AscensorManager ascensorManager;
        private bool isCompleted;
        private LighthouseData data;

        #region Properties
        public int _Index
        {
            get
            {
                return index;
            }
        }
        /// <summary>
        /// Reports whether this object is active, which LighthousesController switches on and off.
        /// </summary>
        public bool _IsLighting
        {
            get
            {
                return gameObject.activeSelf;
            }
        }
        public LighthouseData _Data
        {
            get
            {
                // Returns the loaded save record if one exists and matches the current completion,
                // otherwise a fresh snapshot.
                if (data != null && data.isCompleted == isCompleted)
                    return data;
                return new LighthouseData(index, isCompleted);
            }
        }
        public bool _IsCompleted
        {
            get
            {
                return isCompleted;
            }
        }
        #endregion

        #region Core methods
        public static Action<LighthousePopUpHandler> OnInitCallback;
        public static Action<LighthousePopUpHandler> OnLightHouseCompleted;
        private void Awake()
        {
            ascensorManager = GameObject.FindGameObjectWithTag("Faro Pop Up").GetComponent<AscensorManager>();
        }
        private void OnDisable()
        {
        }
        public override void InitCallback(GameObject instance)
        {
            OnInitCallback?.Invoke(this);
            FModAudioManager.FaroIn();
            if (!isCompleted)
            {
                // Resets the loaded-question counter on the prefab's AscensorManager before the
                // question paths are set on the one found in Awake.
                popupPrefab.GetComponent<AscensorManager>().PquestionsLoaded = -1;
                // Only indexes 0 and 1 have question paths; any other index assigns nothing.
                switch (index)
                {
                    case 0:
                        ascensorManager.Pquestions[0] = "Questions/Faro/Question1";
                        ascensorManager.Pquestions[1] = "Questions/Faro/Question2";
                        ascensorManager.FillQuestion(ascensorManager.Pquestions[0]);
                        ascensorManager._QuestionsIDs[0] = 39;
                        ascensorManager._QuestionsIDs[1] = 1;
                        break;
                    case 1:
                        ascensorManager.Pquestions[0] = "Questions/Faro/Question3";
                        ascensorManager.Pquestions[1] = "Questions/Faro/Question4";
                        ascensorManager.FillQuestion(ascensorManager.Pquestions[0]);
                        ascensorManager._QuestionsIDs[0] = 38;
                        ascensorManager._QuestionsIDs[1] = 48;
                        break;
                    default:
                        break;

                }
            }
            else
            {
                FModHandler.MuteBus("bus:/ObjetosCiudad", true);
                FindObjectOfType<CharacterMovement>().enabled = false;
                StartCoroutine(ascensorManager.MoveFrontalDoors(0));
            }
            // Runs for both completed and incomplete lighthouses.
            ascensorManager.SetActiveInsideFaroButtons(base.gameObject);
        }

        #endregion

        #region Controller methods
        public void SetData(LighthouseData data)
        {
            // Overwrites the serialized index, so the save record decides which lighthouse this
            // is.
            index = data.index;
            isCompleted = data.isCompleted;
            this.data = data;
        }
        public void SetCompleted(int[] answers)
        {
            // Exactly four answers mark the lighthouse completed. Any other count, including zero,
            // sets it back to incomplete.
            bool setAsCompleted = answers.Length == 4;
            Debug.Log($"Convert to completed = {setAsCompleted}");
            isCompleted = setAsCompleted;

            if (setAsCompleted)
            {
                OnLightHouseCompleted?.Invoke(this);
            }
        }
        #endregion
    }
}
