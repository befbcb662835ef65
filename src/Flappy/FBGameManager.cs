/*
 * Singleton controller of the Flappy minigame that forwards score, coins and lives to the UI and
 * turns difficulty over time into a scrolling speed. The game starts paused in Awake and waits for
 * the player's first tap to resume. While the game is not soft-paused, Update counts time and
 * every progressionTimer seconds calls Progress. Progress starts a coroutine that blends
 * progressionFactor toward a higher target, maps it between the speed caps, and writes speed
 * divided by width into the floor and ceiling materials' _VelX. Pausing zeroes those velocities
 * and resuming restores them, while Lose saves the score when web saving is on and ends the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Attributes;
using UnityEngine;

namespace Flappy
{
    public class FBGameManager : MonoBehaviour, IMinigameFinished
    {
        [SerializeField] private MultiplatformPortrait uIManager;

        private int score = 0;
        public int _Score
        {
            get => score;
            set
            {
                score = value;
                // Every write, including the player's ++ on passing an obstacle, refreshes the UI
                // tally.
                uIManager.UiManager.UpdateTally();
            }
        }
        public float _ProgressionValue { get; set; }
        /// <summary>
        /// Lives are held by the UI manager, which must be a FlappyBirdUIManager for this cast to
        /// succeed.
        /// </summary>
        public int _LifesCount => ((FlappyBirdUIManager)uIManager.UiManager)._LifesCount;
        public static FBGameManager _Instance => instance;
        public Action OnGameFinished { get; set; }

        private static FBGameManager instance = null;

        [Title("Game Progression")]
        [MinMaxSlider("PCaps", 0, 20)]
        [SerializeField, Tooltip("Progression Caps (PCaps)")] private Vector2 progressionCaps;
        [SerializeField] private AnimationCurve progressionCurve;
        [Subtitle("Progression Gradient")]
        [SerializeField] private float progressionTimer = 0f;
        [SerializeField, Range(0, 1)] private float difficultyIncreaseRate = 0f;
        [SerializeField] private float difficultyStepDuration = 3f;
        [SerializeField] private AnimationCurve ADSR;
        [SerializeField] private float progressionFactor = .001f;
        private float timer = 0f;
        private const float EPSILON = 0.001f;
        [HideInInspector] public bool canSkipTutorial = false;
        private bool tutorialSeen = false;

        /// <summary>
        /// The custom accessors ignore a handler that is already subscribed and a removal of one
        /// that is not, so each handler runs at most once per raise; OnLose and OnProgress follow
        /// the same rule.
        /// </summary>
        public event Action OnWin
        {
            add
            {
                if (onWin == null || !onWin.GetInvocationList().Contains(value))
                {
                    onWin += value;
                }
            }
            remove
            {
                if (onWin != null && onWin.GetInvocationList().Contains(value))
                {
                    onWin -= value;
                }
            }
        }
        public event Action OnLose
        {
            add
            {
                if (onLose == null || !onLose.GetInvocationList().Contains(value))
                {
                    onLose += value;
                }
            }
            remove
            {
                if (onLose != null && onLose.GetInvocationList().Contains(value))
                {
                    onLose -= value;
                }
            }
        }
        public event Action<float> OnProgress
        {
            add
            {
                if (onProgress == null || !onProgress.GetInvocationList().Contains(value))
                {
                    onProgress += value;
                }
            }
            remove
            {
                if (onProgress != null && onProgress.GetInvocationList().Contains(value))
                {
                    onProgress -= value;
                }
            }
        }

        [Space]
        [SerializeField] private Material floorMaterial;
        [SerializeField] private Material ceilingMaterial;
        private MaterialPropertyApplier floor;
        private MaterialPropertyApplier ceiling;

        [SerializeField] private float floorWidth;
        [SerializeField] private float ceilingWidth;
        private const string VELOCITY_NAME = "_VelX";

        private FBPlayer currentPlayer;

        private Action onWin;
        private Action onLose;
        private Action<float> onProgress;

        #region EventHandlers

        private void OnValidate()
        {
            // Editor nudge: each validation in which the step is not shorter than the interval
            // adds 0.2 s. Duration 3 with interval 2 becomes 2.2 after one pass, and later
            // validations keep adding until it exceeds 3.
            if (difficultyStepDuration >= progressionTimer)
            {
                progressionTimer += .2f;
            }
        }
        private void Awake()
        {
            uIManager.UiManager.SetUp();
            GetInstance();
            // A player already in the scene is taken as current; each player then replaces it by
            // calling SubscribePlayer from its own Awake.
            currentPlayer = FindObjectOfType<FBPlayer>();
            ceiling = new MaterialPropertyApplier();
            floor = new MaterialPropertyApplier();

            PauseGameManager.Instance.OnPause += OnPause;
            PauseGameManager.Instance.OnResume += OnResume;
            // The minigame opens paused by the user; FBPlayer.FirstInputDetected resumes it after
            // the first accepted tap.
            Pause();
        }
        private void Start()
        {
            FModAudioManager.FlappyBirdIn();
        }
        public void SubscribePlayer(FBPlayer player)
        {
            currentPlayer = player;
            currentPlayer.OnGetingHurt += ((FlappyBirdUIManager)uIManager.UiManager).CountDown;
            // Only players created after the first move are activated automatically, 1.2 s later;
            // the first player waits for its own tap.
            if (uIManager.UiManager._FirstMoveMade)
            {
                Invoke("ActivatePlayer", 1.2f);
            }
        }
        private void ActivatePlayer() => currentPlayer.FirstInputDetected();

        private void Update()
        {
            if (PauseGameManager.Instance.softPaused) return;
            timer += Time.deltaTime;

            // Steps stop being scheduled once 1 - progressionFactor is no longer above 0.001, that
            // is from a factor of about 0.999.
            if (timer > progressionTimer && 1 - progressionFactor > EPSILON)
            {
                Progress();
                // The timer restarts when a step starts, so with progressionTimer longer than
                // difficultyStepDuration one step ends before the next begins.
                timer = 0f;
            }
        }
        private void GetInstance()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                // Destroy(this) removes only this duplicate component, and its GameObject stays.
                Destroy(this);
            }
        }

        public void GainCoins(int gain)
        {
            uIManager.UiManager.UpdateCoins(gain);
        }
        private void OnDisable()
        {
            FModAudioManager.FlappyBirdOut();
        }
        #endregion

        #region Life Management
        public void UserDied()
        { 
            ((FlappyBirdUIManager)uIManager.UiManager).UpdateLife();
        }
        #endregion

        #region Difficult Control
        private void OnPause(PauseReason reason)
        {
            // Pausing stops the scrolling; OnResume asks the appliers, which hold the values saved
            // by ProgressionStep, to put them back.
            ceilingMaterial.SetFloat(VELOCITY_NAME, 0);
            floorMaterial.SetFloat(VELOCITY_NAME, 0);
        }

        private void OnResume(PauseReason reason)
        {
            ceiling.ApplyProperty(ref ceilingMaterial, VELOCITY_NAME);
            floor.ApplyProperty(ref floorMaterial, VELOCITY_NAME);
        }
        #endregion
        #region Game State
        /// <summary>
        /// The score replaces the saved maximum only when higher, and the save only happens
        /// when web saving is configured.
        /// </summary>
        public void Lose()
        {
            // Inside this branch the current score is assigned to _MaxBoxesPassed as is, then sent
            // to the server with no callbacks.
            if (Configuration._Instance._IsWebSaved)
            {
                GameData.Current._MaxBoxesPassed = _Score;
                ServerRequestMinigames.Save(MiniGameType.FlappyBird, GameData.Current._MaxBoxesPassed, null, null);
            }
            // Listeners of OnGameFinished run before the UI's EndGame.
            OnGameFinished?.Invoke();
            uIManager.UiManager.EndGame();
        }

        private void Pause()
        {
            PauseGameManager.Instance.Pause(PauseReason.PausedByUser);
        }

        public void Win()
        {
            Debug.Log("Es Imposible ganar en esta wea XDDDDD");
        }
        #endregion

        #region Progression
        public void Progress()
        {
            // The target is one increment above the current factor, capped at 1: a factor of 0.2
            // with a rate of 0.1 gives 0.3.
            float targetFactor = Mathf.Clamp01(progressionFactor + difficultyIncreaseRate);
            StartCoroutine(ProgressionStep(targetFactor));

            // StartCoroutine has already run the coroutine's first frame, so this uses the factor
            // at ADSR(0), which equals the pre-step value when ADSR(0) is 0. With caps (2, 10) and
            // a curve value of 0.5, the speed announced is 6.
            float heightProgress = (Mathf.Lerp(progressionCaps.x, progressionCaps.y, progressionCurve.Evaluate(progressionFactor)));
            onProgress?.Invoke(heightProgress);
        }

        private IEnumerator ProgressionStep(float targetFactor)
        {
            Debug.Log("Progression step began");
            float progressionLast = progressionFactor;
            // Each frame the factor moves from its starting value toward the target by the ADSR
            // curve at normalized time t / duration. The loop exits before t reaches the duration,
            // so the last value comes from a curve point just below 1.
            for (float t = 0f; t < difficultyStepDuration; t += Time.deltaTime)
            {
                // The factor is kept in the 0 to 1 range used elsewhere.
                progressionFactor = Mathf.Clamp01(Mathf.Lerp(progressionLast, targetFactor, ADSR.Evaluate(t / difficultyStepDuration)));
                yield return null;
            }
            // Dividing the final speed by each strip's width gives its _VelX: a speed of 6 on a
            // width of 12 gives 0.5.
            float heightProgress = (Mathf.Lerp(progressionCaps.x, progressionCaps.y, progressionCurve.Evaluate(progressionFactor)));
            _ProgressionValue = heightProgress;
            // The per-width values are saved for the resume after a pause and set at once.
            ceiling.SaveProperty(VELOCITY_NAME, heightProgress / ceilingWidth);
            floor.SaveProperty(VELOCITY_NAME, heightProgress / floorWidth);
            ceilingMaterial.SetFloat(VELOCITY_NAME, heightProgress / ceilingWidth);
            floorMaterial.SetFloat(VELOCITY_NAME, heightProgress / floorWidth);
        }
        #endregion
    }

    /// <summary>
    /// Sets a material float to startValue plus factor over factorDivisor, and Reset restores
    /// startValue; a start of 1, factor 6 and divisor 3 give 3.
    /// </summary>
    [Serializable]
    public struct FloatMaterialPair
    {
        [SerializeField] private Material mat;
        [SerializeField] private float factorDivisor;
        [SerializeField] private string propertyName;
        [SerializeField] private float startValue;
        public void Apply(float factor)
        {
            mat.SetFloat(propertyName, startValue + factor / factorDivisor);
        }

        public void Reset()
        {
            mat.SetFloat(propertyName, startValue);
        }
    }
}
