/*
 * Wraps the goal-reward panel as a ToggleGeneral. The constructor copies inspector values from a
 * Unity-deserialized instance and hooks ToggleObject to UIManager's OnTurnGoalReward. After that,
 * each toggle scales the panel open or shut through the base class and plays a sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace City
{
    [Serializable]
    public class GoalReward:ToggleGeneral, IConsistencyDependant
    {
        [SerializeField] private bool useGoalReward;
        [SerializeField] private RectTransform goalRewardPanel;
        [SerializeField] private Button closeButtonReward;
        public bool _UseGoalReward
        {
            get => useGoalReward;
            set => useGoalReward = value;
        }
        public RectTransform _GoalRewardPanel { get => goalRewardPanel;
            set => goalRewardPanel=value;
        }
        public Button _CloseButtonReward
        {
            get => closeButtonReward;
            set => closeButtonReward = value;
        }
        public GoalReward(FocusObjectUI _focusObject, UIManager _uiManager, GoalReward serializedData) : base(_focusObject, _uiManager)
        {
            useGoalReward = serializedData.useGoalReward;
            goalRewardPanel = serializedData.goalRewardPanel;
            closeButtonReward = serializedData.closeButtonReward;
            _uiManager.OnTurnGoalReward += ToggleObject;
        }

        public override void ToggleObject(RectTransform panelToToggle, bool ignoreTimeScale, bool activeBackground = true, bool unactiveBackground = true)
        {
            // Whatever panel the caller passes is replaced, so this module only animates
            // goalRewardPanel. The sound plays on both opening and closing.
            panelToToggle = goalRewardPanel;
            base.ToggleObject(panelToToggle, ignoreTimeScale, activeBackground, unactiveBackground);
            FModHandler.Play("event:/UserInteface/GoalReward");
        }

        public override void ToggleObject()
        {
            // ignoreTimeScale is false, so the tween follows Time.timeScale, and only closing
            // touches the background.
            ToggleObject(goalRewardPanel, false, false, true);
        }
        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {
        }
    }
}
