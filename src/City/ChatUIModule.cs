/*
 * Drives the chat panel as a toggleable UI element. It shows or hides the panel through the base
 * toggle logic, lets the panel's CanvasGroup take input only while it is open, and pauses the game
 * while the chat is visible. Incoming chat messages raise an unread counter shown on a badge, and
 * each toggle resets that counter. The constructor needs a serialized instance whose chat panel
 * carries both a CanvasGroup and a Chat component, because it wires the message and turn-chat
 * events to them.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace City
{
    [Serializable]
    public class ChatUIModule : ToggleGeneral, IConsistencyDependant
    {
        [SerializeField]
        private bool useChat;
        [SerializeField]
        private Button openPanelBtn;
        [SerializeField]
        private Button closePanelBtn;
        [SerializeField]
        private RectTransform chatPanel;
        [SerializeField]
        private TextMeshProUGUI notificationCountTxt;
        [SerializeField]
        private GameObject notificationContainer;

        private bool chatActive = false;
        private int chatNotificationsCounter = 0;
        private CanvasGroup canvasGroupChat;
        public Button _OpenPanelBtn => openPanelBtn;
        public Button _ClosePanelBtn => closePanelBtn;
        public RectTransform _ChatPanel => chatPanel;
        public TextMeshProUGUI NotificationCountTxt => notificationCountTxt;
        public GameObject NotificationContainer => notificationContainer;
        public bool UseChat => useChat;
        
        /// <summary>
        /// Copies every serialized setting from the given instance. The panel then ignores clicks
        /// and input until the first toggle opens it.
        /// </summary>
        public ChatUIModule(FocusObjectUI _focusObject, UIManager _uiManager, ChatUIModule serializedData) : base(_focusObject, _uiManager)
        {
            this.useChat = serializedData.useChat;
            this.openPanelBtn = serializedData.openPanelBtn;
            this.closePanelBtn = serializedData.closePanelBtn;
            this.chatPanel = serializedData.chatPanel;
            this.notificationCountTxt = serializedData.notificationCountTxt;
            this.notificationContainer = serializedData.notificationContainer;
            this.chatActive = serializedData.chatActive;
            this.chatNotificationsCounter = serializedData.chatNotificationsCounter;
            canvasGroupChat = chatPanel.GetComponent<CanvasGroup>();
            canvasGroupChat.blocksRaycasts = false;
            canvasGroupChat.interactable = false;
            chatPanel.GetComponent<Chat>().OnMessageReceived += UpdateToggleButton;
            _uiManager.OnTurnChat += ToggleObject;
        }

        public override void ToggleObject(RectTransform panelToToggle, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            chatActive = !chatActive;
            panelToToggle = chatPanel;
            // The caller's panel and background flags are overridden, so every call toggles the
            // chat panel with both background flags set to true.
            base.ToggleObject(panelToToggle, ignoreTimeScale, true, true);
            // Set to -1 so that the increment in UpdateToggleButton brings it to 0, which hides
            // the badge. Opening or closing the chat therefore clears the unread count.
            chatNotificationsCounter = -1;
            canvasGroupChat.blocksRaycasts = chatActive;
            canvasGroupChat.interactable = chatActive;
            UpdateToggleButton();
            // Opening pauses with the application reason and closing resumes with that same
            // reason, so the two calls pair up across toggles.
            if (chatActive)
            {
                MonoBehaviourSingleton<PauseGameManager>.Instance.Pause(PauseReason.PausedByApplication);
            }
            else
            {
                MonoBehaviourSingleton<PauseGameManager>.Instance.Resume(PauseReason.PausedByApplication);
            }
        }

        public override void ToggleObject()
        {
            ToggleObject(chatPanel, true, false, false);
        }

        private void UpdateToggleButton()
        {
            // Each call counts one message. The badge is hidden first and shown again only for a
            // positive count. For example, the sixth message since the last toggle makes the count
            // 6, which is shown as "5+".
            chatNotificationsCounter++;
            notificationContainer.SetActive(false);
            if (chatNotificationsCounter > 0)
            {
                notificationCountTxt.text = chatNotificationsCounter.ToString();
                notificationContainer.SetActive(true);
            }
            if (chatNotificationsCounter > 5)
            {
                notificationCountTxt.text = "5+";
            }
        }

        public override void OutOpenObject()
        {
            base.OutOpenObject();
        }

        public override void OutCloseObject()
        {
            base.OutCloseObject();
        }

        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {
        }
    }

}
