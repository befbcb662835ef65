/*
 * Central hub for the city HUD. It builds the enabled UI modules from their inspector data and
 * wires each module's open and close buttons to private Toggle methods, which only raise events
 * such as OnTurnMap or OnTurnShop for their subscribers. ShowPopUp and HidePopUp coordinate the
 * ExitController Escape stack, the city audio bus volume, the player movement events and the
 * FocusObjectUI dimming. The order in Awake matters: modules are built before listeners are
 * attached and before ClearActions and UpdateMoney raise their events.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace City
{
    public class UIManager : MonoBehaviour, ICharacterSuscribe
    {
        /// <summary>
        /// Resources path of the SceneRedirector asset loaded by the To* methods.
        /// </summary>
        private const string SCENE_REDIRECTOR_PATH = "Scene Redirector";

        /// <summary>
        /// Each module field starts as the inspector-filled data and is replaced in InstanceClasses
        /// when its Use flag is set; otherwise the serialized copy stays in place.
        /// </summary>
        [SerializeField]
        private MapUIModule mapUIModule;
        [SerializeField]
        private GoalUIModule goalUIModule;
        [SerializeField]
        private ChatUIModule chatUIModule;
        [SerializeField]
        private PauseUIModule pauseUIModule;
        [SerializeField]
        private MoneyUIModule moneyUIModule;
        [SerializeField]
        private FillBarUIModule fillBarUiModule;
        [SerializeField]
        private ConfigurationUIModule configurationUIModule;
        [SerializeField]
        private ShopUIModule shopUIModule;
        [SerializeField]
        private FriendsUIModule friendsUIModule;
        [SerializeField]
        private NotificationsUIModule notificationsUIModule;

        /// <summary>
        /// Built only outside the tutorial scene, so every use is guarded by the same check.
        /// </summary>
        private GoalReward goalReward;
        private FocusObjectUI focusObjectUI;

        /// <summary>
        /// Static copy of the pause group for FocusObjectUI's static pause helpers; it is set in
        /// every Awake, so the last manager to wake wins.
        /// </summary>
        public static Transform pauseGroup;

        /// <summary>
        /// The arguments after the panel are ignoreTimeScale, activeBackground and
        /// unactiveBackground, as passed by the Toggle methods.
        /// </summary>
        public Action<RectTransform, bool, bool, bool> OnTurnMap;
        public Action<RectTransform, bool, bool, bool> OnTurnGoals;
        public Action<RectTransform, bool, bool, bool> OnTurnGoalReward;
        public Action<RectTransform, bool, bool, bool> OnTurnChat;
        public Action<RectTransform, bool, bool, bool> OnPauseGame;
        public Action<RectTransform, bool, bool, bool> OnConfigurationOpen;
        public Action<RectTransform, bool, bool, bool> OnYesNoOpen;
        /// <summary>
        /// Popup request: prefab, pivot, minimum anchor, maximum anchor, a callback taking a
        /// GameObject, and the useSamePrefab flag from ShowPopUp.
        /// </summary>
        public Action<GameObject, Vector2, Vector2, Vector2, Action<GameObject>, bool> OnShowPopUp;
        public Action OnHidePopUp;
        public Action<UnityAction> OnScheduleActionActive;
        /// <summary>
        /// Static, so a ShowPopUp call on any manager raises it for every subscriber.
        /// </summary>
        public static Action OnActive;
        public Action OnClearAction;
        public Action OnUpdateMoney;
        public Action OnUpdateMoneyWithoutAnimation;
        public Action OnBarFull;
        public Action<RectTransform, bool, bool, bool> OnTurnShop;
        public Action<RectTransform, bool, bool, bool> OnTurnFriends;
        public Action<RectTransform, bool, bool, bool> OnTurnNotifications;
        public Action OnEnabled;

        public MapUIModule _MapUIModule => mapUIModule;
        public FillBarUIModule _FillBarModule => fillBarUiModule;

        public Action OnActiveMovement { get; set; }
        public Action OnUnactiveMovement { get; set; }

        private void OnEnable()
        {
            // Unity calls OnEnable after Awake on first activation, so the modules and listeners
            // set up in Awake are in place when this fires.
            OnEnabled?.Invoke();
        }

        private void OnDestroy()
        {
            // Removes the entries pushed by Awake and ShowPopUp, so the static Escape stack keeps
            // no delegates bound to a destroyed manager.
            ExitController.RemoveAction(TogglePauseMenu);
            ExitController.RemoveAction(HidePopUp);
        }

        public void TogglePauseMenu()
        {
            // Escape handler pushed in Awake; it raises the same pause event as the pause buttons.
            TogglePause(pauseUIModule._PauseGroup, true, true, true);
        }

        private void Awake()
        {
            InstanceClasses();
            AddListeners();
            ClearActions();
            UpdateMoney();
            // Must sit on the same GameObject, since ShowPopUp and HidePopUp call it directly.
            focusObjectUI = transform.GetComponent<FocusObjectUI>();
            pauseGroup = pauseUIModule._PauseGroup;
            // Pushed during Awake, so any entry added later sits above it; it runs on Escape only
            // when nothing else is on top.
            ExitController.AddAction(TogglePauseMenu);
        }

        private IEnumerator Resume()
        {
            // Uses a realtime wait, so the three seconds pass even with timeScale at 0; it then
            // lifts the pause held for PausedByApplication.
            yield return new WaitForSecondsRealtime(3f);
            PauseGameManager.Instance.Resume(PauseReason.PausedByApplication);
        }

        private void InstanceClasses()
        {
            FocusObjectUI focusObject = transform.GetComponent<FocusObjectUI>();

            // A module without its Use flag keeps the serialized object, so its data stays
            // reachable but no new module is built.
            if (mapUIModule.UseMap)
                mapUIModule = new MapUIModule(focusObject, this, mapUIModule);
            if (goalUIModule.UseGoals)
                goalUIModule = new GoalUIModule(focusObject, this, goalUIModule);
            if (chatUIModule.UseChat)
                chatUIModule = new ChatUIModule(focusObject, this, chatUIModule);
            if (pauseUIModule._UsePause)
                pauseUIModule = new PauseUIModule(focusObject, this, pauseUIModule);
            if (moneyUIModule.UseMoney)
                moneyUIModule = new MoneyUIModule(this, moneyUIModule);
            if (fillBarUiModule.UseFillBar)
                fillBarUiModule = new FillBarUIModule(this, fillBarUiModule);
            if (configurationUIModule.UseConfiguration)
                configurationUIModule = new ConfigurationUIModule(focusObject, this, configurationUIModule);
            if (shopUIModule._UseShop)
                shopUIModule = new ShopUIModule(focusObject, this, shopUIModule);
            if (friendsUIModule._UseFriends)
                friendsUIModule = new FriendsUIModule(focusObject, this, friendsUIModule);
            // Notifications and goal rewards are skipped in the tutorial scene.
            if (notificationsUIModule._UseNotifications && !Loading._IsTutorialScene)
                notificationsUIModule = new NotificationsUIModule(focusObject, this, notificationsUIModule);
            if (!Loading._IsTutorialScene)
                goalReward = new GoalReward(focusObject, this, goalUIModule._GoalReward);
        }

        private void AddListeners()
        {
            if (fillBarUiModule.UseFillBar)
            {
                // Each won fight raises OnGameWon, which feeds the fill bar's AddLightAmount.
                DevourerFight.DFGameManager.Instance.OnGameWon += fillBarUiModule.AddLightAmount;
            }

            if (mapUIModule.UseMap)
            {
                // The open and close buttons raise the same toggle event, so showing versus hiding
                // is left to that event's subscriber.
                mapUIModule._OpenPanelBtn.onClick.RemoveListener(() => ToggleMap(mapUIModule._MapPanel, false, true, true));
                mapUIModule._OpenPanelBtn.onClick.AddListener(() => ToggleMap(mapUIModule._MapPanel, false, true, true));
                mapUIModule._ClosePanelBtn.onClick.RemoveListener(() => ToggleMap(mapUIModule._MapPanel, false, true, true));
                mapUIModule._ClosePanelBtn.onClick.AddListener(() => ToggleMap(mapUIModule._MapPanel, false, true, true));
            }

            if (goalUIModule.UseGoals)
            {
                goalUIModule._OpenPanelBtn.onClick.RemoveListener(() => ToggleAchivements(goalUIModule._GoalPanel, true, false, false));
                goalUIModule._OpenPanelBtn.onClick.AddListener(() => ToggleAchivements(goalUIModule._GoalPanel, true, false, false));
                goalUIModule._ClosePanelBtn.onClick.RemoveListener(() => ToggleAchivements(goalUIModule._GoalPanel, true, false, false));
                goalUIModule._ClosePanelBtn.onClick.AddListener(() => ToggleAchivements(goalUIModule._GoalPanel, true, false, false));
            }

            if (chatUIModule.UseChat)
            {
                chatUIModule._OpenPanelBtn.onClick.RemoveListener(() => ToggleChat(chatUIModule._ChatPanel, true, true, true));
                chatUIModule._OpenPanelBtn.onClick.AddListener(() => ToggleChat(chatUIModule._ChatPanel, true, true, true));
                chatUIModule._ClosePanelBtn.onClick.RemoveListener(() => ToggleChat(chatUIModule._ChatPanel, true, true, true));
                chatUIModule._ClosePanelBtn.onClick.AddListener(() => ToggleChat(chatUIModule._ChatPanel, true, true, true));
            }

            if (pauseUIModule._UsePause)
            {
                pauseUIModule._OpenPauseBtn.onClick.RemoveListener(() => TogglePause(pauseUIModule._PauseGroup, true, true, true));
                pauseUIModule._OpenPauseBtn.onClick.AddListener(() => TogglePause(pauseUIModule._PauseGroup, true, true, true));
                pauseUIModule._ClosePauseBtn.onClick.RemoveListener(() => TogglePause(pauseUIModule._PauseGroup, true, true, true));
                pauseUIModule._ClosePauseBtn.onClick.AddListener(() => TogglePause(pauseUIModule._PauseGroup, true, true, true));
            }

            if (configurationUIModule.UseConfiguration)
            {
                configurationUIModule._OpenConfigurationBtn.onClick.RemoveListener(() => ToggleConfigurationPanel(configurationUIModule.ConfigurationPanel, true, false, false));
                configurationUIModule._OpenConfigurationBtn.onClick.AddListener(() => ToggleConfigurationPanel(configurationUIModule.ConfigurationPanel, true, false, false));
                configurationUIModule._CloseConfigurationBtn.onClick.RemoveListener(() => ToggleConfigurationPanel(configurationUIModule.ConfigurationPanel, true, false, false));
                configurationUIModule._CloseConfigurationBtn.onClick.AddListener(() => ToggleConfigurationPanel(configurationUIModule.ConfigurationPanel, true, false, false));
            }

            if (shopUIModule._UseShop)
            {
                shopUIModule._OpenShopButton.onClick.RemoveListener(() => ToggleShop(shopUIModule._ShopPanel, true, false, false));
                shopUIModule._OpenShopButton.onClick.AddListener(() => ToggleShop(shopUIModule._ShopPanel, true, false, false));
                shopUIModule._CloseShopButton.onClick.RemoveListener(() => ToggleShop(shopUIModule._ShopPanel, true, false, false));
                shopUIModule._CloseShopButton.onClick.AddListener(() => ToggleShop(shopUIModule._ShopPanel, true, false, false));
            }

            if (friendsUIModule._UseFriends)
            {
                friendsUIModule._OpenFriendsPanelBtn.onClick.RemoveListener(() => ToggleFriends(friendsUIModule._FriendsPanel, true, false, false));
                friendsUIModule._OpenFriendsPanelBtn.onClick.AddListener(() => ToggleFriends(friendsUIModule._FriendsPanel, true, false, false));
                friendsUIModule._CloseFriendsPanelBtn.onClick.RemoveListener(() => ToggleFriends(friendsUIModule._FriendsPanel, true, false, false));
                friendsUIModule._CloseFriendsPanelBtn.onClick.AddListener(() => ToggleFriends(friendsUIModule._FriendsPanel, true, false, false));
            }

            if (notificationsUIModule._UseNotifications)
            {
                notificationsUIModule._OpenPanelNotifications.onClick.RemoveListener(() => ToggleNotifications(notificationsUIModule._NotificationsPanel, true, false, false));
                notificationsUIModule._OpenPanelNotifications.onClick.AddListener(() => ToggleNotifications(notificationsUIModule._NotificationsPanel, true, false, false));
                notificationsUIModule._ClosePanelNotifications.onClick.RemoveListener(() => ToggleNotifications(notificationsUIModule._NotificationsPanel, true, false, false));
                notificationsUIModule._ClosePanelNotifications.onClick.AddListener(() => ToggleNotifications(notificationsUIModule._NotificationsPanel, true, false, false));
            }

            if (!Loading._IsTutorialScene)
            {
                // Guarded by the same check as in InstanceClasses, since goalReward is null in the
                // tutorial.
                goalReward._CloseButtonReward.onClick.RemoveListener(() => ToggleGoalReward(goalReward._GoalRewardPanel, true, false, false));
                goalReward._CloseButtonReward.onClick.AddListener(() => ToggleGoalReward(goalReward._GoalRewardPanel, true, false, false));
            }
        }

        private void ToggleGoalReward(RectTransform goalRewardPanel, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            OnTurnGoalReward?.Invoke(goalRewardPanel, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        private void ToggleMap(RectTransform mapPanel, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            OnTurnMap?.Invoke(mapPanel, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        private void ToggleAchivements(RectTransform goalPanel, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            OnTurnGoals?.Invoke(goalPanel, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        private void ToggleChat(RectTransform chatPanel, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            OnTurnChat?.Invoke(chatPanel, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        private void ToggleConfigurationPanel(RectTransform configurationPanel, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            OnConfigurationOpen?.Invoke(configurationPanel, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        private void TogglePause(RectTransform pausePanel, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            OnPauseGame?.Invoke(pausePanel, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        private void ToggleYesNo(RectTransform configurationPanel, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            OnYesNoOpen?.Invoke(configurationPanel, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        private void ToggleShop(RectTransform shopPanel, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            // Starts the shop's ForceTheSlider coroutine on this manager before raising the event.
            StartCoroutine(shopUIModule._ShopPanel.gameObject.GetComponent<ShopPopUp>().ForceTheSlider());
            OnTurnShop?.Invoke(shopPanel, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        /// <summary>
        /// Public overload for outside callers: passes the shop panel with ignoreTimeScale true and
        /// both background flags false.
        /// </summary>
        public void ToggleShop()
        {
            OnTurnShop?.Invoke(shopUIModule._ShopPanel, true, false, false);
        }

        public void UpdateShop()
        {
            // Rebuilds the shop's personalization items for the character type cast from the
            // logged-in personalization's sex value; ChestMenu calls this after granting a
            // clothing item.
            shopUIModule._ShopPanel.gameObject.GetComponent<ShopPopUp>().SetPersonalizationItems((Character.Type)LogConfiguration.instance.Ppersonalization.sex);
        }

        private void ToggleFriends(RectTransform friendsPanel, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            OnTurnFriends?.Invoke(friendsPanel, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        public void ToggleFriends()
        {
            OnTurnFriends?.Invoke(friendsUIModule._FriendsPanel, true, false, false);
        }

        private void ToggleNotifications(RectTransform notificationsPanel, bool ignoreTimeScale, bool activeBackground, bool unactiveBackground)
        {
            OnTurnNotifications?.Invoke(notificationsPanel, ignoreTimeScale, activeBackground, unactiveBackground);
        }

        public void ToggleNotifications()
        {
            OnTurnNotifications?.Invoke(notificationsUIModule._NotificationsPanel, true, false, false);
        }

        public void ToggleMap()
        {
            OnTurnMap?.Invoke(mapUIModule._MapPanel, true, false, false);
        }

        public void ShowPopUp(GameObject prefab, Vector2 customPivot, Vector2 anchorMin, Vector2 anchorMax, Action<GameObject> callback, bool useSamePrefab = false, bool escClose = true)
        {
            // escClose decides whether Escape hides this popup (HidePopUp pushed) or does nothing
            // (a no-op pushed); HidePopUp removes both kinds.
            if (escClose)
                ExitController.AddAction(HidePopUp);
            else
                ExitController.AddNone();

            // Lowers the city-objects FMOD bus to 10 percent while a popup is open; HidePopUp and
            // JustHidePopUp restore it to full volume.
            FModHandler.SetBusVolume("bus:/ObjetosCiudad", 0.1f);
            OnActive?.Invoke();
            OnShowPopUp?.Invoke(prefab, customPivot, anchorMin, anchorMax, callback, useSamePrefab);
            // Movement is turned off through OnUnactiveMovement and is turned back on only by
            // HidePopUp.
            OnUnactiveMovement?.Invoke();
            focusObjectUI.FocusUI(true);
        }

        public void HidePopUp()
        {
            // Reverses ShowPopUp: undims, hides the popup, restores movement and audio, then drops
            // the Escape entries.
            focusObjectUI.UnFocusUI(true, true);
            OnHidePopUp?.Invoke();
            OnActiveMovement?.Invoke();
            FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1f);
            // Both removals run, whichever entry ShowPopUp pushed; each takes the newest matching
            // entry and ignores a missing one.
            ExitController.RemoveNone();
            ExitController.RemoveAction(HidePopUp);
        }

        public void JustHidePopUp(bool focusUI = true)
        {
            // Unlike HidePopUp, this leaves movement off and the Escape stack untouched; passing
            // focusUI false skips the undimming and the money refresh.
            focusObjectUI.UnFocusUI(focusUI, true);
            OnHidePopUp?.Invoke();
            FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1f);
        }

        public void ScheduleAction(UnityAction action)
        {
            OnScheduleActionActive?.Invoke(action);
        }

        public void ClearActions()
        {
            OnClearAction?.Invoke();
        }

        public void UpdateMoney()
        {
            OnUpdateMoney?.Invoke();
        }

        public void UpdateMoneyWithoutAnimation()
        {
            OnUpdateMoneyWithoutAnimation?.Invoke();
        }

        public void ToConduction()
        {
            // The asset is loaded from Resources on every call.
            Resources.Load<SceneRedirector>(SCENE_REDIRECTOR_PATH).ToConduction();
        }

        public void ToTowerBlox()
        {
            Resources.Load<SceneRedirector>(SCENE_REDIRECTOR_PATH).ToTowerBlox();
        }

        public void ToSacks()
        {
            // Routes to the redirector's ToUrbanKeeper.
            Resources.Load<SceneRedirector>(SCENE_REDIRECTOR_PATH).ToUrbanKeeper();
        }

        public void ToPersonalization()
        {
            Resources.Load<SceneRedirector>(SCENE_REDIRECTOR_PATH).ToPersonalization();
        }

        public void ToPets()
        {
            Resources.Load<SceneRedirector>(SCENE_REDIRECTOR_PATH).ToPets();
        }

        public void FillBarCompletely()
        {
            // Fills the first bar at once; if UseFillBar is off, this is called on the serialized
            // copy.
            fillBarUiModule.FillFirstBarImmediately();
        }

        private void OnDisable()
        {
        }
    }
}
