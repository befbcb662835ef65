/*
 * Drives the hide-and-seek screens: the mode selector and lobby, the HUD clock, the seeker and
 * hiding countdowns, timed notifications and the end panel. Awake puts every panel in its starting
 * state and wires the offline and online buttons to the game state observer. Init must then be
 * called with the game manager so that its events reach the notification, countdown and clock
 * methods. Notifications and countdowns run as coroutines on this component. Win and loss
 * notifications open the end panel only after they fade out, and the exit button there hands
 * control to the scene redirector.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using TMPro;

namespace HideNSeek.Managers
{
    public class HSUIManager : MonoBehaviour, IConsistencyDependant
    {
        #region LOBBY UI
        [Header("Lobby")]
        [SerializeField] private GameObject lobbyUI;
        [SerializeField] private GameObject selectorPanel;
        [SerializeField] private Button offlineBtn;
        [SerializeField] private Button onlineBtn;
        #endregion

        #region HUD
        #region CLOCK
        [Header("Clock")]
        [SerializeField] private TextMeshProUGUI timeText;
        #endregion
        #region COUNTDOWN
        [Header("Countdown")]
        [SerializeField] private GameObject seekerCountdownPanel;
        [SerializeField] private TextMeshProUGUI seekerCountDownText;
        [SerializeField] private GameObject hidingCountdownPanel;
        [SerializeField] private TextMeshProUGUI hidingCountDownText;
        [SerializeField] private GameObject hudPanel;
        #endregion
        #region NOTIFICATION
        [Header("Notifications")]
        [SerializeField] private GameObject notificationPanel;
        [SerializeField] private TextMeshProUGUI notificationTitle;
        [SerializeField] private TextMeshProUGUI notificationSubTitle;
        [SerializeField] private AnimationCurve animationEaseIn;
        [SerializeField] private AnimationCurve animationEaseOut;
        #endregion
        #region END PANEL
        [Header("End Panel")]
        [SerializeField] private GameObject endPanel;
        [SerializeField] private Button exitBtn;
        #endregion
        #region Focus Panel
        [SerializeField] private GameObject focusPanel;
        #endregion

        #endregion

        /// <summary>
        /// Notification timing in seconds: a 0.2 s slide and fade in, a 3 s hold and a 0.2 s fade
        /// out, so each notification lasts about 3.4 s before its onClose runs.
        /// </summary>
        private const float ENTER_TIME = 0.2f;
        private const float SHOW_TIME = 3f;
        private const float EXIT_TIME = 0.2f;

        private void Awake()
        {
            // HideLobby turns the HUD on, so the HUD is switched off again below it. The focus and
            // selector panels that HideLobby cleared are likewise re-enabled.
            HideLobby();
            seekerCountdownPanel.SetActive(false);
            hidingCountdownPanel.SetActive(false);
            hudPanel.SetActive(false);
            endPanel.SetActive(false);
            focusPanel.SetActive(true);
            selectorPanel.SetActive(true);

            // The observer is looked up once here, so it must already exist in the scene. Button
            // listeners run in the order they were added, so the online button shows the lobby
            // first and then starts the online game.
            HSGameStateObserver gameStateObserver = FindObjectOfType<HSGameStateObserver>();

            offlineBtn.onClick.AddListener(gameStateObserver.StartGameOffline);
            onlineBtn.onClick.AddListener(ShowLobby);
            onlineBtn.onClick.AddListener(gameStateObserver.StartGameOnline);
		}

		#region BASE
		/// <summary>
		/// The Debug.Log cast requires the manager to derive from MonoBehaviourPunCallbacks, or it
		/// throws InvalidCastException. No handler is ever removed, so each call adds another full
		/// set of handlers.
		/// </summary>
		public void Init(IHideNSeekGameManager gameManager)
        {
			Debug.Log($"Initialized ui, {((MonoBehaviourPunCallbacks)gameManager).gameObject}");

			gameManager.OnHidingChose += () => ShowNotification("¡Escóndete!", "aguanta hasta el final para ganar");
            // Countdown events carry the starting number of seconds, and each event starts its own
            // coroutine.
            gameManager.OnSeekerCountdownStarted += start => StartCoroutine(SeekerCountdown(start));
            gameManager.OnHiderCountdownStarted += start => StartCoroutine(HidingCountDown(start));
            gameManager.OnSeekerChoose += () => ShowNotification("¡Búscalos!", "atrápalos a todos antes de que se te acabe el tiempo");
            gameManager.OnCaptured += () => ShowNotification("¡Capturado!", "espera a que te rescaten");
            gameManager.OnReleased += () => ShowNotification("¡Rescatado!", "continúa huyendo del buscador");
            // Win and loss pass ShowEndPanel as onClose, so the end panel appears only once the
            // notification has faded out.
            gameManager.OnWin += () => ShowNotification("Ganaste", "", ShowEndPanel);
            gameManager.OnLost += () => ShowNotification("Perdiste", "", ShowEndPanel);
            gameManager.OnClockUpdate += SetTime;
            exitBtn.onClick.AddListener(OnExit);
            // The offline button also shows the HUD, running after the StartGameOffline listener
            // that Awake added.
            offlineBtn.onClick.AddListener(ShowHud);
		}

        internal void HideLobby()
		{
            lobbyUI.SetActive(false);
            focusPanel.SetActive(false);
            selectorPanel.SetActive(false);
            hudPanel.SetActive(true);
		}

        private void ShowHud()
        {
            hudPanel.SetActive(true);
		}

		/// <summary>
		/// Online path: the lobby replaces the selector, and the HUD stays hidden until HideLobby
		/// runs.
		/// </summary>
		internal void ShowLobby()
        {
			lobbyUI.SetActive(true);
			selectorPanel.SetActive(false);
			hudPanel.SetActive(false);
        }

		#endregion
		/// <summary>
		/// Shows each value from beginning down to 1 for one second of scaled time. For example, 3
		/// shows 3, 2 and 1 over three seconds, then the panel hides and the seeker notification
		/// appears. A value below 1 returns at once without showing the panel.
		/// </summary>
		public IEnumerator SeekerCountdown(int beginning)
        {
            if (beginning < 1) yield break;
            seekerCountdownPanel.SetActive(true);
            for (int i = beginning; i > 0; --i)
            {
                seekerCountDownText.text = i.ToString();
                yield return new WaitForSeconds(1f);
            }
            seekerCountdownPanel.SetActive(false);
            ShowNotification("¡Búscalos!", "atrápalos a todos antes de que se te acabe el tiempo");
        }

        /// <summary>
        /// Runs the same one-step-per-second countdown on the hiding panel, but with no
        /// notification at the end.
        /// </summary>
        public IEnumerator HidingCountDown(int beginning)
        {
            if (beginning < 1) yield break;
            hidingCountdownPanel.SetActive(true);
            for (int i = beginning; i > 0; --i)
            {
                hidingCountDownText.text = i.ToString();
                yield return new WaitForSeconds(1f);
            }
            hidingCountdownPanel.SetActive(false);
        }

        /// <summary>
        /// Zero-pads each part to two digits, so (5, 7) gives "05 : 07" and (12, 30) gives "12 :
        /// 30".
        /// </summary>
        private void SetTime(int minutes, int seconds)
        {
            string minutesPrefix = minutes >= 10 ? minutes.ToString() : $"0{minutes}";
            string secondsPrefix = seconds >= 10 ? seconds.ToString() : $"0{seconds}";
            string currentTimeString = minutesPrefix + " : " + secondsPrefix;
            timeText.text = currentTimeString;
        }

        /// <summary>
        /// Returns at once. The sequence runs as a coroutine and calls onClose when it ends.
        /// </summary>
        public void ShowNotification(string title, string subtitle, Action onClose = null)
        {
            StartCoroutine(ShowNotificationSequence(title, subtitle, onClose));
        }

        private IEnumerator ShowNotificationSequence(string title, string subtitle, Action onClose = null)
        {
            notificationPanel.SetActive(true);
            notificationTitle.text = title;
            notificationSubTitle.text = subtitle;

            // The resting colour is the current colour at full opacity, and the hidden colour is
            // the same colour with alpha zero. Each text starts hidden and 5 units left of its
            // resting position.
            Color titleColorStart = new Color(notificationTitle.color.r, notificationTitle.color.g, notificationTitle.color.b, 1f);
            Color titleColorEnd = notificationTitle.color * new Color(1f, 1f, 1f, 0);
            notificationTitle.color = titleColorEnd;
            RectTransform anchoredTitle = notificationTitle.transform as RectTransform;
            Vector2 titleStart = anchoredTitle.anchoredPosition;
            anchoredTitle.anchoredPosition -= 5 * Vector2.right;

            Color subtitleColorStart = new Color(notificationSubTitle.color.r, notificationSubTitle.color.g, notificationSubTitle.color.b, 1f);
            Color subtitleColorEnd = notificationSubTitle.color * new Color(1f, 1f, 1f, 0);
            notificationSubTitle.color = subtitleColorEnd;
            RectTransform anchoredSubTitle = notificationSubTitle.transform as RectTransform;
            Vector2 subTitleStart = anchoredSubTitle.anchoredPosition;
            anchoredSubTitle.anchoredPosition -= 5 * Vector2.right;

            #region ENTER
            // The enter tweens run in parallel, sliding both texts back and fading them in. The
            // coroutine simply waits ENTER_TIME and does not track when the tweens finish.
            LeanTween.value(anchoredTitle.gameObject, anchoredTitle.anchoredPosition, titleStart, ENTER_TIME)
                .setOnUpdate((Vector2 val) => anchoredTitle.anchoredPosition = val);

            LeanTween.value(anchoredTitle.gameObject, notificationTitle.color, titleColorStart, ENTER_TIME)
                .setOnUpdate((Color val) => notificationTitle.color = val);
            #region SUBTITLE
            LeanTween.value(anchoredSubTitle.gameObject, anchoredSubTitle.anchoredPosition, subTitleStart, ENTER_TIME)
                .setOnUpdate((Vector2 val) => anchoredSubTitle.anchoredPosition = val);

            LeanTween.value(anchoredSubTitle.gameObject, notificationSubTitle.color, subtitleColorStart, ENTER_TIME)
                .setOnUpdate((Color val) => notificationSubTitle.color = val);
            #endregion
            yield return new WaitForSeconds(ENTER_TIME);
            #endregion

            yield return new WaitForSeconds(SHOW_TIME);

            #region EXIT
            LeanTween.value(anchoredTitle.gameObject, anchoredTitle.anchoredPosition, titleStart, EXIT_TIME)
                .setOnUpdate((Vector2 val) => anchoredTitle.anchoredPosition = val);
            LeanTween.value(anchoredTitle.gameObject, notificationTitle.color, titleColorEnd, EXIT_TIME)
                .setOnUpdate((Color val) => notificationTitle.color = val);
            #region SUBTITLE
            LeanTween.value(anchoredTitle.gameObject, anchoredTitle.anchoredPosition, titleStart, EXIT_TIME)
                .setOnUpdate((Vector2 val) => anchoredTitle.anchoredPosition = val);
            LeanTween.value(anchoredSubTitle.gameObject, notificationSubTitle.color, subtitleColorEnd, EXIT_TIME)
                .setOnUpdate((Color val) => notificationSubTitle.color = val);
            #endregion
            yield return new WaitForSeconds(EXIT_TIME);
            #endregion

            // Resting positions and full-opacity colours are restored before the panel hides, so
            // the next notification starts from the same baseline.
            anchoredTitle.anchoredPosition = titleStart;
            notificationTitle.color = titleColorStart;
            anchoredSubTitle.anchoredPosition = subTitleStart;
            notificationSubTitle.color = subtitleColorStart;

            notificationPanel.SetActive(false);
            onClose?.Invoke();
        }

        private void ShowEndPanel()
        {
            endPanel.SetActive(true);
            focusPanel.SetActive(true);
        }
        /// <summary>
        /// Wired to the end panel's exit button in Init. It passes navigation to the scene
        /// redirector's ToHideNSeek.
        /// </summary>
        public void OnExit()
        {
            SceneRedirector._Instance.ToHideNSeek();
        }

		[RuntimeInitializeOnLoadMethod]
		public void ConsistencyCheck()
		{}
	}
}
