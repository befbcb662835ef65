/*
 * Singleton reward popup that pays a fixed coin amount for an answered question. Open adds the
 * coins, focuses the UI, scales the popup in and blocks character movement. Close scales it out,
 * restores movement, unfocuses the UI and, when flagged, shows the answer VFX. The static OnOpen
 * and OnClose callbacks each fire once and are then cleared, and _IsOpen lets other code, such as
 * LighthousePanel, check whether the popup is showing.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace City
{
    public class QuestionRewardPopup : MonoBehaviour, ICharacterSuscribe
    {
        #region Static properties
        public static QuestionRewardPopup _Instance { get; private set; }
        #endregion

        #region Serialized fields
        [SerializeField]
        private int coinAmount;
        [SerializeField]
        private TextMeshProUGUI quantityText;
        [SerializeField]
        private Image btnImage;
        [SerializeField]
        private float openTime;
        [SerializeField]
        private LeanTweenType ease;
        #endregion

        #region Privete properties
        private RectTransform rect;
        private UIManager uiManager;
        #endregion

        #region Movement suscribe properties
        public Action OnActiveMovement { get; set; }
        public Action OnUnactiveMovement { get; set; }
        #endregion

        #region Static properties
        public static bool _IsOpen { get; private set; }
        public static Action OnClose;
        public static Action OnOpen;
        public static bool _UpdateMoney { get; set; } = false;
        public static bool _UpdateAnswersVfx { get; set; } = false;
        #endregion

        #region Core methods
        private void Awake()
        {
            if (_Instance != null) Destroy(gameObject);
            _Instance = this;

            rect = GetComponent<RectTransform>();
            quantityText.text = $"MONEDAS x{coinAmount}";
            uiManager = FindObjectOfType<UIManager>();
        }
        private void Start()
        {
            // Closes instantly at start, so the popup begins hidden at scale zero.
            Close(true);
        }
        #endregion

        #region Behaviour Methods
        /// <summary>
        /// Receive an action to call at the end of the behaviour
        /// </summary>
        /// <param name="onClose"></param>
        public void Open(Action onClose = null)
        {
            // A new onClose is kept only when none is pending, so a second Open before Close
            // leaves the first callback in place.
            if (OnClose == null)
                OnClose = onClose;

            // Close does not clear these flags.
            _UpdateMoney = true;
            _UpdateAnswersVfx = true;
            FocusObjectUI.instance.FocusUI(true);
            Money.Pinstance.Pmoney += coinAmount;
            // OnOpen fires when the scale tween finishes and is then cleared, so each subscription
            // runs once.
            LeanTween.scale(rect, Vector3.one, openTime).setEase(ease).setIgnoreTimeScale(true).setOnComplete(() => { OnOpen?.Invoke(); OnOpen = null; });
            OnUnactiveMovement?.Invoke();
            _IsOpen = true;
        }

        public void Close(bool use0Time)
        {
            OnActiveMovement?.Invoke();
            _IsOpen = false; SetClickeable(true);
            float time  = use0Time ? 0 : openTime;
            LeanTween.scale(rect, Vector3.zero, time).setEase(ease).setIgnoreTimeScale(true);
            FocusObjectUI.instance.UnFocusUI(true, _UpdateMoney);
            if (_UpdateAnswersVfx)
            {
                MonoBehaviourSingleton<QuestionVfx>.Instance.ShowVfx();
            }
            // The close callback runs after the popup has been made clickable again, and is then
            // cleared so it runs only once.
            OnClose?.Invoke(); OnClose = null;
        }

        public void SetClickeable(bool active)
        {
            btnImage.raycastTarget = active;
        }
        #endregion
    }
}
