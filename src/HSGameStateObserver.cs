/*
 * Decides whether the hide-and-seek match runs online or offline and publishes the chosen manager
 * through static properties. The lobby's room-filled event starts an online game and
 * StartGameOffline starts an offline one. If neither has run and no override is set, the first
 * LateUpdate probes the network by raising an event to the master client, and the mode follows
 * from whether that send succeeds. SetGameMode adds one manager component per mode when first
 * needed, gives it gameData and reinitialises the UI.
 */
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

using ExitGames.Client.Photon;
using HideNSeek.Managers;
using TalleRa.Net;

public class HSGameStateObserver : MonoBehaviour
{
    [SerializeField] HSGameData gameData;
    [SerializeField] HSGameStateObserverOverride overrideMode;

    //Manager instances
    IHideNSeekGameManager onlineManager;
    IHideNSeekGameManager offlineManager;

    /// <summary>
    /// Set by either Start method; it stops the LateUpdate network probe and is passed to the
    /// offline manager's Init.
    /// </summary>
    bool gameAlreadyStarted;
    bool networkChecked;

    public static bool _IsOnline { get; private set; }
    public static IHideNSeekGameManager _GameManager { get; private set; }

    UIManager lobby;

    enum HSGameStateObserverOverride : int
    {
        NotOverride, Online, Offline
    }

    void Awake() 
    {
        gameData._UiManager = FindObjectOfType<HSUIManager>();
        lobby = FindObjectOfType<UIManager>();

        //Binding events
        lobby.OnRoomFilled += StartGameOnline;
    }

    private void OnDisable()
    {
        // Unsubscribes so the lobby stops calling into a disabled observer.
        lobby.OnRoomFilled -= StartGameOnline;
    }

    public void StartGameOnline()
    {
        print("Start Game Online");

        _IsOnline = true;
        SetGameMode(true);
        gameAlreadyStarted = true;
    }

    public void StartGameOffline()
    {
        print("Start Game Offline");

        _IsOnline = false;
        SetGameMode(false);
        // Assigned after SetGameMode, so the offline manager's Init receives the value from before
        // this call.
        gameAlreadyStarted = true;
    }

    void CheckPhotonNetwork() {

        // Only RaiseEvent's return value picks the mode; the event goes unreliably and only to the
        // master client.
        if(HSEventManager.RaiseEvent((byte)77, null, new RaiseEventOptions() { Receivers = ReceiverGroup.MasterClient}, SendOptions.SendUnreliable)) {
            print("Online");
            SetGameMode(true);
            return;
        }
        
        print("Offline");
        SetGameMode(false);
    }

    void SetGameMode(bool online) {
        _IsOnline = gameData._Online = online;

        if(online){
            // Each manager component is added once and reused on later mode switches, keeping its
            // state.
            if(onlineManager == null){
                onlineManager = gameObject.AddComponent<HSGameManagerOnline>();
                onlineManager._Data = gameData;
            }
            _GameManager = onlineManager;
        }
        else {
            if(offlineManager == null){
                offlineManager = gameObject.AddComponent<HSGameManagerOffline>();
                offlineManager._Data = gameData;
            }
            _GameManager = offlineManager;
        }

        // The UI is re-initialised on every call.
        gameData._UiManager.Init(_GameManager);

        if(_GameManager == (IHideNSeekGameManager)offlineManager) 
        {
            //Because starting an offline game on scene can happen before HSGameStateObserver.OnEnable / ManagerOffline.OnEnable
            //We need to check and manually start the game if this is the case.
            ((HSGameManagerOffline)offlineManager).Init(gameAlreadyStarted);
        }
    }

    void LateUpdate() {
        // Any override, a started game or an earlier check skips the network check.
        if(overrideMode != HSGameStateObserverOverride.NotOverride || gameAlreadyStarted || networkChecked) return;
        networkChecked = true;
        CheckPhotonNetwork();
    }
}
