/*
 * Runs one round of the taxi minigame. At wake it finds the taxi, world and pause handler; at
 * start it sets up the UI and music and wires the taxi's events. Each frame after the first move,
 * it makes the road tiles follow the taxi's speed, or pauses them while the taxi is stopped.
 * Distance reaches the UI only when its whole-number part rises, and crash events reset that
 * tracking. When the taxi loses, it records the distance total for goals and, when web saving is
 * on, the server, then ends the UI and stops the taxi sounds.
 */
using System;
using FMODUnity;
using UnityEngine;

namespace Conduction
{
    public class TaxiDriverGameManager : MonoBehaviour, IMinigameFinished
    {
        public IMinigameLocalUI _UiManager { get { return uiManager; } }
        public bool _GameIsPaused { get { return pauseHandler.PisPaused; } }
        public bool _IsRunningInWindows { get { return isRunningInWindows; } }
        private int _AccumulatedTraveledDistance { get; set; }
        public Action OnGameFinished { get; set; }

        /// <summary>
        /// Assigned in Awake; TaxiManager reads pause state, platform and the UI manager through
        /// this static reference every frame.
        /// </summary>
        public static TaxiDriverGameManager instance = null;

        private const int COIN_PRIZE = 1;

        private TaxiManager taxi;
        private WorldManager world;
        private TaxiDriverPauseHandler pauseHandler;
        private IMinigameLocalUI uiManager;
        private bool isRunningInWindows;

        private void Awake()
        {
            instance = this;
            taxi = FindObjectOfType<TaxiManager>();
            world = FindObjectOfType<WorldManager>();
            pauseHandler = GetComponent<TaxiDriverPauseHandler>();
            // On the Windows editor or player, TaxiManager reads keyboard presses instead of touch
            // swipes.
            isRunningInWindows = Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer;

            _AccumulatedTraveledDistance = 0;
            lastInt = 0;
        }

        private void Start()
        {
            uiManager = FindObjectOfType<MultiplatformPortrait>().UiManager;
            // SetUp runs before SubscribeToEvents, so the counters are enlisted before any coin or
            // distance event can reach the UI.
            uiManager.SetUp();
            FModAudioManager.ConductionIn();
            SubscribeToEvents();
        }

        private void Update()
        {
            if (_UiManager._FirstMoveMade == true)
            {
                // While moving, each tile's tween is restarted with a speed-based duration, which
                // also undoes an earlier pause; when stopped, the tweens are paused instead.
                if (taxi.Pmovement.PisStopped == false)
                {
                    world.AdjustTilesDurationBasedOnSpeed(taxi.Pmovement.Pspeed);
                }

                else
                {
                    world.TilesPauseSetActive(true);
                }
            }
        }

        private void SubscribeToEvents()
        {
            // These two are assigned, not added, so they replace any handler already set. Both
            // reset lastInt so that the tally can count up again once the taxi's distance value
            // has restarted from zero, which SetSpeed causes by zeroing its timer.
            taxi.OnOilCrash = () => { lastInt = 0; };
            taxi.OnCrash = (int val) => { 
                lastInt = 0;
                // Adds the whole units covered before the crash to the running sum.
                _AccumulatedTraveledDistance += val;
            };
            taxi.OnGettingCoin += UpdateCoinCount;
            taxi.OnTraveling += UpdateTraveledDistance;
            taxi.OnLosing += FinishGame;
        }

        private void UpdateCoinCount()
        {
            uiManager.UpdateCoins();
        }

        private int lastInt
        {
            get;
            set;
        }

        private void UpdateTraveledDistance(float traveledDistance)
        {
            // Example: distances 3.2, 3.9 and 4.0 floor to 3, 3 and 4, so UpdateTally runs at 3.2
            // and at 4.0 only. A jump from 0 straight to 3 in one frame also gives a single call.
            int flooredToInt = Mathf.FloorToInt(traveledDistance);

            if (flooredToInt > lastInt)
            {
                lastInt = flooredToInt;
                uiManager.UpdateTally();
            }
        }

        private void FinishGame()
        {
            // The final total is read from the distance counter, so the UI manager must be a
            // TaxiDriverUIManager; the as cast gives null for any other type.
            GoalsController.ModifieGoalsValues("_TotalConductionKilometers", (uiManager as TaxiDriverUIManager).distance._CountTotal);

            if (Configuration._Instance._IsWebSaved)
            {
                // Stores this run's total as the saved maximum, then sends it to the server with
                // no callbacks.
                GameData.Current._MaxConductionKilometers = (uiManager as TaxiDriverUIManager).distance._CountTotal;
                ServerRequestMinigames.Save(MiniGameType.Conduction, GameData.Current._MaxConductionKilometers, null, null);
            }

            // Listeners are notified before the UI switches to its end panel.
            OnGameFinished?.Invoke();
            _UiManager.EndGame();

            FModHandler.Stop("event:/MiniGameTaxy/AfterCrash");
            FModHandler.Stop("event:/MiniGameTaxy/Acelerar");
            FModHandler.Stop("event:/MiniGameTaxy/AutoLoop");

            // Sets the music event's "Resultado" parameter to 1 once the game has ended.
            FModHandler.SetEventParam("event:/MUSICAS/MusicaTaxy", "Resultado", 1);
        }
        
        private void OnDisable()
        {
            // Audio leaves conduction mode whenever this object is disabled, which includes when
            // it is destroyed.
            FModAudioManager.ConductionOut();
        }
    }
}
