/*
 * Map panel toggled by UIManager's OnTurnMap. Once the open or close tween completes, it raises
 * OnTurnOnMap or OnTurnOffMap, so other code reacts after the animation rather than at the click.
 * Inspector values come from a deserialized instance copied in the constructor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace City
{
    [System.Serializable]
    public class MapUIModule : ToggleGeneral, IConsistencyDependant
    {
        [SerializeField] bool useMap = true;
        [SerializeField] private RectTransform mapPanel;
        [SerializeField] private Button openPanelBtn;
        [SerializeField] private Button closePanelBtn;
        
        public event Action OnTurnOnMap;
        public event Action OnTurnOffMap;

        public bool UseMap
        {
            get => useMap;
        }
        public RectTransform _MapPanel => mapPanel;
        public Button _OpenPanelBtn => openPanelBtn;
        public Button _ClosePanelBtn => closePanelBtn;

        public MapUIModule(FocusObjectUI _focusObject, UIManager _uiManager, MapUIModule serializedData) : base(_focusObject, _uiManager)
        {
            useMap = serializedData.useMap;
            mapPanel = serializedData._MapPanel;
            openPanelBtn = serializedData._OpenPanelBtn;
            closePanelBtn = serializedData._ClosePanelBtn;
            _uiManager.OnTurnMap += ToggleObject;
        }
        public override void ToggleObject(RectTransform panelToToggle, bool ignoreTimeScale, bool activeBackground = true, bool unactiveBackground = true)
        {
            panelToToggle = _MapPanel;
            // Both background flags are forced to true, so the false, false passed by the
            // parameterless ToggleObject has no effect here.
            base.ToggleObject(panelToToggle, ignoreTimeScale, true, true);
        }
        public override void ToggleObject()
        {
            ToggleObject(mapPanel, true, false, false);
        }
        public override void OutOpenObject()
        {
            base.OutOpenObject();
            // Raised after base registers the exit action, so listeners run with the panel already
            // fully scaled open.
            OnTurnOnMap?.Invoke();
        }
        public override void OutCloseObject()
        {
            base.OutCloseObject();
            OnTurnOffMap?.Invoke();
        }
        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {
        }
    }
}
