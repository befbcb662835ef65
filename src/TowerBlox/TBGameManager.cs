/*
 * Singleton for the tower minigame that keeps score, combo, progression and game-over state. Start
 * sets up the UI, resets flags, starts minigame money and pauses with PausedByApplication until
 * PlayerController resumes on first input. ProgressGame raises onProgress with a claw speed.
 * ScorePoints and CountCombo add coins. LoseGame saves the score, sets isGameOver so that no
 * further blocks spawn, and ends the UI only once.
 */
using System;
using TowerBlox;
using UnityEngine;
using UnityEngine.SceneManagement;
using Attributes;

namespace TowerBlox
{
    public class TBGameManager : MonoBehaviourSingleton<TBGameManager>, IMinigameFinished
    {
        [Header("Claw Speed")]
        [SerializeField] private float minClawSpeed;
        [SerializeField] private float maxClawSpeed;

        [SerializeField, Tooltip("how much will claw speed increase by height increase (0 to 1 in á percentage of claw Speed Range defined above)"), Range(0,1)] private float clawSpeedIncrement;
        [SerializeField] private float clawSpeedRange;

        public float PerfectThreshold => perfectThreshold;

        [Header("Combo")] [SerializeField] private int comboResetRate;
        [SerializeField, Range(0, 180)] private float perfectThreshold; //in degrees

        [Header("Currency")] [SerializeField] private int baseGain;

        [Header("UI")] [SerializeField] private MultiplatformPortrait genericUI;

        public bool isGameOver;

        public int Score { get; private set; }
        public int Combo { get; private set; }
        public int ProgressionIndex { get; private set; }
        private bool GameAlive { get; set; }

        private bool firstMoveMade = false;

        [Space(20)]
        [Title("Game Events")]
        public FloatUEvent onProgress;
        private int comboCycle;
        private Money money {  get; set;  }

        public Action OnGameFinished { get; set; }

        protected override bool Persistent => false;
        private void Start()
        {
            genericUI.UiManager.SetUp();
            isGameOver = false;
            firstMoveMade = false;
            InitEvents();
            GameAlive = true;
            // The range is recomputed here from the two limits, replacing any inspector value.
            clawSpeedRange = maxClawSpeed - minClawSpeed;

            // Listeners first receive the minimum speed, before any progress.
            onProgress?.Invoke(minClawSpeed);
            money = Money.Pinstance;
            money.StartMiniGameMoney();
            MonoBehaviourSingleton<PauseGameManager>.Instance.Pause(PauseReason.PausedByApplication);

            FModAudioManager.TowerBloxIn();
        }

        private void OnEnable()
        {
        }

        void InitEvents()
        {
            onProgress = onProgress ?? new FloatUEvent();
        }

        public void ScorePoints(int scoreValue)
        {
            Score += scoreValue;
            genericUI?.UiManager?.UpdateTally();
            IncreaseMoney();
        }

        public void LoseGame()
        {
            if (Configuration._Instance._IsWebSaved)
            {
                // The current Score is stored as _MaxBoxesStacked, and that value is sent for
                // MiniGameType.TowerBlox.
                GameData.Current._MaxBoxesStacked = Score;
                ServerRequestMinigames.Save(MiniGameType.TowerBlox, GameData.Current._MaxBoxesStacked);
            }
            // OnGameFinished fires on every call, while the block below runs once because
            // GameAlive turns false; Barrier can call this method for each block it catches.
            OnGameFinished?.Invoke();

            
            if (genericUI != null && genericUI.UiManager != null && GameAlive)
            {
                genericUI.UiManager.EndGame();
                isGameOver = true;
                // The music result is 1 for scores above 10 and 2 otherwise, so a score of exactly
                // 10 gets 2.
                if (this.Score > 10)
                {
                    FModHandler.SetEventParam("event:/MUSICAS/MusicaTowerBox", "Resultado", 1);
                }
                else
                {
                    FModHandler.SetEventParam("event:/MUSICAS/MusicaTowerBox", "Resultado", 2);
                }
                // Soft pause also makes IncreaseMoney return early, so no coins are added after
                // the game ends.
                MonoBehaviourSingleton<PauseGameManager>.Instance.SoftPause(PauseReason.PausedByApplication);
                GameAlive = false;
            }

            FModHandler.Stop("event:/MiniGameBoxes/LoopGancho");
        }

        public void CountCombo()
        {
            string comCycle = "event:/MiniGameBoxes/Combo1";
            // comboCycle values 1 to 4 select Combo2 to Combo5; 0 and any value above 4 play
            // Combo1.
            switch (comboCycle)
            {
                case 1:
                    comCycle = "event:/MiniGameBoxes/Combo2";
                    break;

                case (2):
                    comCycle = "event:/MiniGameBoxes/Combo3";
                    break;

                case (3):
                    comCycle = "event:/MiniGameBoxes/Combo4";
                    break;

                case (4):
                    comCycle = "event:/MiniGameBoxes/Combo5";
                    break;
                default:
                    break;
            }
            FModHandler.Play(comCycle);
                // Combo rises by one per call up to comboResetRate. comboCycle wraps to 0 after
                // passing that rate, so a rate of 4 cycles 0,1,2,3,4,0.
                if (Combo < comboResetRate)
                {
                    Combo += 1;
                }
                comboCycle += 1;
                if (comboCycle > comboResetRate)
                {
                    comboCycle = 0;
                }

            IncreaseMoney();
        }

        public void ResetCombo()
        {
            comboCycle = 0;
            Combo = 0;
        }

        public void ProgressGame()
        {
            ProgressionIndex += 1;
            // Example: min 1, max 3 and increment 0.25 give a range of 2, so index 1 yields 1.5,
            // index 4 yields 3, and index 5 (3.5) is clamped to 3.
            var speed = minClawSpeed + clawSpeedRange * clawSpeedIncrement * ProgressionIndex;
            speed = Mathf.Clamp(speed, minClawSpeed, maxClawSpeed);
            
            onProgress?.Invoke(speed);
            GoalsController.ModifieGoalsValues("_TotalBoxexStacked", 1);
        }

        public void ToCity()
        {
            Resources.Load<SceneRedirector>("Scene Redirector").ToUlumina1();
        }

        private void IncreaseMoney()
        {
            if (MonoBehaviourSingleton<PauseGameManager>.Instance.softPaused)
                return;
            
            // Each gain is baseGain × (1 + Combo): baseGain 2 with Combo 3 passes 8.
            genericUI?.UiManager?.UpdateCoins(baseGain * (1 + Combo));
        }

        private void OnDisable()
        {
            FModAudioManager.TowerBloxOut();
        }
        private void InputCaptationDelay() => firstMoveMade = true;
    }
}
