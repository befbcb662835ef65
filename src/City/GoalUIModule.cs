/*
 * Drives the goals panel, which UIManager's OnTurnGoals toggles. After the open tween finishes,
 * the goals manager runs OpenGoal and UI focus is paused. After the close tween, focus is unpaused
 * and UnactiveHowIndicator is called. The constructor copies inspector values from a deserialized
 * instance and takes the GoalReward from that instance's GoalsManagerUI.
 */
using UnityEngine;
using UnityEngine.UI;

namespace City
{
    [System.Serializable]
    public class GoalUIModule : ToggleGeneral, IConsistencyDependant
    {
        [SerializeField] private bool useGoals;
        [SerializeField] private RectTransform goalPanel;
        [SerializeField] private Button openPanelBtn =null;
        [SerializeField] private Button closePanelBtn=null;
        [SerializeField] private GoalsManagerUI goalManagerUI;
        private GoalReward goalReward=null;
        public RectTransform _GoalPanel => goalPanel;
        public GoalsManagerUI _GoalManagerUI => goalManagerUI;
        public bool UseGoals
        {
            get => useGoals;
        }
        public Button _OpenPanelBtn => openPanelBtn;
        public Button _ClosePanelBtn => closePanelBtn;
        public GoalReward _GoalReward => goalReward;

        public GoalUIModule(FocusObjectUI _focusObject, UIManager _uiManager, GoalUIModule serializeData) : base(_focusObject, _uiManager)
        {
            goalPanel = serializeData.goalPanel;
            goalManagerUI = serializeData.goalManagerUI;
            useGoals = serializeData.useGoals;
            openPanelBtn = serializeData.openPanelBtn;
            closePanelBtn = serializeData.closePanelBtn;
            // Reads through serializeData.goalManagerUI, so that reference must be assigned in the
            // inspector or construction throws.
            goalReward = serializeData.goalManagerUI._GoalReward;
            _uiManager.OnTurnGoals += ToggleObject;
        }

        public override void ToggleObject(RectTransform panelToToggle, bool ignoreTimeScale, bool activeBackground = true, bool unactiveBackground = true)
        {
            panelToToggle = goalPanel;
            base.ToggleObject(panelToToggle, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        public override void ToggleObject()
        {
            // Uses an unscaled-time tween with no background change on either open or close.
            ToggleObject(goalPanel, true, false, false);            
        }
        public override void OutOpenObject()
        {
            // The base call registers the close toggle with ExitController before the goal view
            // opens.
            base.OutOpenObject();
            goalManagerUI.OpenGoal();
            FocusObjectUI.FocusUIPause();

        }
        public override void OutCloseObject()
        {
            // The base call removes the ExitController entry first, so the exit path stops
            // toggling this panel once it is shut.
            base.OutCloseObject();
            FocusObjectUI.UnFocusUIPause();
            goalManagerUI.UnactiveHowIndicator();
        }
        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {
        }
    }
}
