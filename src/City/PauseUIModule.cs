/*
 * Pause overlay: UIManager's OnPauseGame toggles pauseGroup. When the open tween completes, the
 * group becomes interactive, PauseGameManager pauses for PausedByUser and the popup canvas drops
 * to sorting order 0. The close tween reverses each step, resuming the game and restoring order 2.
 * The open and close handlers skip the base versions, so this module adds no ExitController entry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace City
{
    [Serializable]
    public class PauseUIModule:ToggleGeneral,  IConsistencyDependant
    {
        [SerializeField] private bool usePause;
        
        [SerializeField] private Button openPauseBtn;
        [SerializeField] private Button closePauseBtn;
        [SerializeField] private RectTransform pauseGroup;
        [SerializeField] private GameObject pauseImg;
        [SerializeField] private GameObject playImg;
        [SerializeField] private CanvasGroup hudGroup;
        [SerializeField] private Canvas popupCanvas;
        private CanvasGroup pauseGroupCanvasGroup;

        public bool _UsePause => usePause;
        public Button _OpenPauseBtn => openPauseBtn;
        public Button _ClosePauseBtn => closePauseBtn;
        public RectTransform _PauseGroup => pauseGroup;
        public GameObject _PauseImg => pauseImg;
        public GameObject _PlayImg => playImg;
        public CanvasGroup _HUDGroup => hudGroup;
        public Canvas _PopupCanvas => popupCanvas;
        public static bool IsOpen { get; private set; }
        public PauseUIModule(FocusObjectUI _focusObject, UIManager _uiManager, PauseUIModule serializedData) : base(_focusObject, _uiManager)
        {
            usePause = serializedData.usePause;            
            openPauseBtn = serializedData._OpenPauseBtn;
            pauseGroup = serializedData.pauseGroup;
            pauseImg = serializedData.pauseImg;
            playImg = serializedData.playImg;
            hudGroup = serializedData.hudGroup;
            popupCanvas = serializedData.popupCanvas;
            closePauseBtn = serializedData.closePauseBtn;
            // pauseGroup must carry a CanvasGroup. It is cached here because both completion
            // handlers toggle its interactable and blocksRaycasts flags.
            pauseGroupCanvasGroup = pauseGroup.GetComponent<CanvasGroup>();
            _uiManager.OnPauseGame += ToggleObject;
        }
        public override void ToggleObject(RectTransform panelToToggle, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            panelToToggle = pauseGroup;
            // The passed panel and background flags are ignored; the background is always focused
            // on open and released on close.
            base.ToggleObject(panelToToggle, ignoreTimeScale, true, true);

        }
        public override void ToggleObject()
        {
        }
        public override void OutOpenObject()
        {
            pauseGroupCanvasGroup.interactable=true;
            pauseGroupCanvasGroup.blocksRaycasts=true;
            
            MonoBehaviourSingleton<PauseGameManager>.Instance.Pause(PauseReason.PausedByUser);
            // A lower sorting order lets canvases with a higher order draw above popups while
            // paused.
            popupCanvas.sortingOrder = 0;
        }

        public override void OutCloseObject()
        {
            MonoBehaviourSingleton<PauseGameManager>.Instance.Resume(PauseReason.PausedByUser);
            // Resume is requested before input is disabled, and both happen only after the close
            // tween finishes.
            pauseGroupCanvasGroup.interactable = false;
            pauseGroupCanvasGroup.blocksRaycasts = false;

            popupCanvas.sortingOrder = 2;
        }
        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {
        }


    }
}
