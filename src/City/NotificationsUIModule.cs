/*
 * Notifications panel toggled by UIManager's OnTurnNotifications through the ToggleGeneral scale
 * tween. Once fully open, it pauses UI focus via FocusObjectUI.FocusUIPause; once fully closed, it
 * unpauses. The constructor copies inspector values from a deserialized instance, and the public
 * properties let other code read or replace the panel and buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace City
{
    [System.Serializable]
    public class NotificationsUIModule : ToggleGeneral, IConsistencyDependant
    {
        [SerializeField] private bool useNotifications;
        [SerializeField] private RectTransform notificationsPanel;
        [SerializeField] private Button openPanelNotifications=null;
        [SerializeField] private Button closePanelNotifications=null;
        public bool _UseNotifications { get => useNotifications; set => useNotifications =value ; }
        public RectTransform _NotificationsPanel { get => notificationsPanel; set => notificationsPanel = value; }
        public Button _OpenPanelNotifications { get => openPanelNotifications; set => openPanelNotifications = value; }
        public Button _ClosePanelNotifications { get => closePanelNotifications; set => closePanelNotifications = value; }
        public NotificationsUIModule(FocusObjectUI _focusObject, UIManager _uiManager, NotificationsUIModule serializedData) : base(_focusObject, _uiManager)
        {
            useNotifications = serializedData.useNotifications;
            notificationsPanel = serializedData.notificationsPanel;
            openPanelNotifications = serializedData.openPanelNotifications;
            closePanelNotifications = serializedData.closePanelNotifications;
            _uiManager.OnTurnNotifications += ToggleObject;

        }
        public override void ToggleObject(RectTransform panelToToggle, bool ignoreTimeScale, bool activeBackground=true, bool unactiveBackground=true)
        {
            // The argument is ignored so every toggle acts on notificationsPanel.
            panelToToggle = notificationsPanel;
            base.ToggleObject(panelToToggle, ignoreTimeScale, activeBackground, unactiveBackground);
        }
        public override void ToggleObject()
        {
            // Uses an unscaled-time tween that leaves the background alone on both open and close.
            ToggleObject(notificationsPanel, true,false,false);
        }
        public override void OutCloseObject()
        {
            // The base call removes the ExitController entry before focus is unpaused.
            base.OutCloseObject();
            FocusObjectUI.UnFocusUIPause();

        }
        public override void OutOpenObject()
        {
            // The base call adds the ExitController entry, then focus is paused; both happen only
            // when the open tween completes.
            base.OutOpenObject();
            FocusObjectUI.FocusUIPause();
        }

        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {
        }
    }
}
