/*
 * Shop panel toggled by UIManager's OnTurnShop with the shared ToggleGeneral scale tween. Reaching
 * fully open pauses UI focus and reaching fully closed unpauses it, each after the base class
 * updates the ExitController entry. The constructor copies inspector values from a deserialized
 * instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace City
{
    [Serializable]
    public class ShopUIModule:ToggleGeneral, IConsistencyDependant
    {
        [SerializeField] private bool useShop;
        [SerializeField] private Button openShopButton;
        [SerializeField] private Button closeShopButton;
        [SerializeField] private RectTransform shopPanel;
        public bool _UseShop { get => useShop; set => useShop = value; }
        public Button _OpenShopButton { get => openShopButton; set => openShopButton = value; }
        public Button _CloseShopButton { get => closeShopButton; set => closeShopButton = value; }
        public RectTransform _ShopPanel { get => shopPanel; set => shopPanel = value; }
        public ShopUIModule(FocusObjectUI _focusObject, UIManager _uiManager, ShopUIModule serializedData) : base(_focusObject, _uiManager)
        {
            useShop = serializedData.useShop;
            openShopButton = serializedData.openShopButton;
            closeShopButton = serializedData.closeShopButton;
            shopPanel = serializedData.shopPanel;
            _uiManager.OnTurnShop += ToggleObject;

        }
        public override void ToggleObject(RectTransform panelToToggle, bool ignoreTimeScale, bool activeBackground = true, bool unactiveBackground = true)
        {
            // Any passed panel is replaced by shopPanel.
            panelToToggle = shopPanel;
            base.ToggleObject(panelToToggle, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        public override void ToggleObject()
        {
            // Uses an unscaled-time tween that neither focuses nor releases the background.
            ToggleObject(shopPanel, true,false,false);
        }
        public override void OutOpenObject()
        {
            base.OutOpenObject();
            // The focus pause waits for the open tween to finish, so the shop is fully scaled
            // before UI focus is paused.
            FocusObjectUI.FocusUIPause();
        }
        public override void OutCloseObject()
        {
            // The base call removes the exit entry first, so the exit path cannot toggle the shop
            // again while focus is being unpaused.
            base.OutCloseObject();
            
            FocusObjectUI.UnFocusUIPause();
        }

        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {
        }
    }
}
