/*
 * Runs the tubing minigame loop. Start prepares the UI and water manager, builds the first level
 * and wires the callbacks. Dragging a tube records it as grabbed, a drop on a space swaps the two
 * tubes in the tube grid, water reaching the exit starts a level transition, and a failed flow
 * ends the game. FirstInputDetected starts the water countdown through OnStartingGame, and the
 * transition calls it itself once the next level is ready. Both grids are indexed [y][x] and are
 * replaced every time a level is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tubing;
using TMPro;

namespace Tubing
{
    public class TubingGameManager : MonoBehaviour, IFirstInputDetector, IMinigameFinished
    {
        #region Tuning Parameters
        const float TIME_TO_END_PANEL = 3f;
        const float TRANSITION_EFFECT_POS = 54f;
        #endregion

        #region Events
        public static System.Action<float> OnStartingGame;
        #endregion

        /// <summary>
        /// Setting this true, for example from the Inspector, triggers ActivateWinning on the next
        /// frame and clears it again.
        /// </summary>
        public bool start;
        public Tube _GrabbedTube { get; set; }
        public static TubingGameManager instance;
        [SerializeField] private IMinigameLocalUI uiManager;
        [SerializeField] private TubingGameBuilder builder;

        [SerializeField] GameObject transition;
        private WaterManager water;
        [SerializeField] private int waterWaitTime;
        [SerializeField] private Dragger dragger;
        private List<List<Tube>> tubeMatrix;
        private List<List<MatrixSpace>> spaceMatrix;
        private List<MatrixObstacle> obstacleMatrix;
        private int currentLevel;
        /// <summary>
        /// Static so _GameEnded can be read without an instance. Start resets it, and it only
        /// becomes true on losing.
        /// </summary>
        private static bool levelHasEnded;
        private Coroutine transitioning;

        #region Getters & Setters
        public static bool _GameEnded { get { return levelHasEnded; } }
        public int _WaterWaitTime { get { return waterWaitTime; } }
        public int _StartTubesCount { get { return builder._MapReader._StartTubesCoor.Count; } }

        public Action OnGameFinished { get; set; } = null;
        #endregion
        #region Local Methods

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // Needs a MultiplatformPortrait in the scene to supply the UI manager.
            uiManager = FindObjectOfType<MultiplatformPortrait>().UiManager;
            uiManager.SetUp();
            water = GetComponent<WaterManager>();
            currentLevel = 1;
            levelHasEnded = false;
            // Start tubes subscribe as the level is built; those of an earlier game are destroyed.
            OnStartingGame = null;
            // Drop checks stay off while the level is built and the callbacks are wired, and are
            // switched back on at the end. The transition does the same around its rebuild.
            dragger.useCheckDrop = false;
            FModAudioManager.TubingIn();
            SetUpLevel();
            // These callbacks are assigned rather than added, so each replaces any earlier
            // handler, such as an earlier game's. OnLosing is added with +=.
            water.OnStartFlowing = new System.Action(() => {
                (uiManager as TubingUIManager)?.UpdateTally(true, 0);
            });
            // The win transition starts one second after the water reports success.
            water.OnWinning = new System.Action(()=> { Invoke(nameof(ActivateWinning), 1f); });
            water.OnLosing += ActivateLosing;
            // Assigned rather than added, and removed again in OnDestroy.
            Dragger.OnCheckDrop = TubesOverlap;
            Tube.OnTubeDragged = new System.Action<Tube>((Tube tube) => { _GrabbedTube = tube; });
            dragger.useCheckDrop = true;
        }

        private void Update()
        {
            // Every left-button press passes this manager to the first-move check as its
            // IFirstInputDetector.
            if (Input.GetMouseButtonDown(0))
            {
                PauseableMinigameUIManager.OnVerifyingFirstMove?.Invoke(this);
            }

            if (start)
            {
                ActivateWinning();
                start = false;
            }
        }
        public void FirstInputDetected()
        {
            (uiManager as TubingUIManager)?.UpdateTally(false, waterWaitTime);
            OnStartingGame?.Invoke(waterWaitTime);
        }
        /// <summary>
        /// Swaps the grabbed piece with the piece in the space it was dropped on.
        /// </summary>
        private void TubesOverlap(Transform spaceTransform)
        {
            // Both positions are found by scanning the grids. An item that is not found leaves its
            // coordinates at (0,0).
            Vector2 dropLocationCoords = new Vector2();
            Vector2 grabbedTubeCoords = new Vector2();
            MatrixSpace draggedOverSpace = spaceTransform.GetComponent<MatrixSpace>();
            for (int y = 0; y < spaceMatrix.Count; y++)
            {
                if (spaceMatrix[y].Contains(draggedOverSpace))
                {
                    int x = spaceMatrix[y].IndexOf(draggedOverSpace);
                    dropLocationCoords = new Vector2(x, y);
                }
            }
            for (int y = 0; y < tubeMatrix.Count; y++)
            {
                if (tubeMatrix[y].Contains(_GrabbedTube))
                {
                    int x = tubeMatrix[y].IndexOf(_GrabbedTube);
                    grabbedTubeCoords = new Vector2(x, y);
                }
            }
            #region Getting (grabbedTube's)coordinates, (dropLocationTube's) elements for clarity and (their spaces') for simplicity
            MatrixSpace grabbedTubeSpace = spaceMatrix[(int)grabbedTubeCoords.y][(int)grabbedTubeCoords.x];
            MatrixSpace dropLocationSpace = spaceMatrix[(int)dropLocationCoords.y][(int)dropLocationCoords.x];
            Tube droppedTube = (tubeMatrix[(int)dropLocationCoords.y][(int)dropLocationCoords.x] as Tube);
            #endregion
            // Tubes whose colliders were disabled on losing refuse the swap.
            if (!droppedTube._ColliderEnabled)
                return;

            //Freeing droppedTube spaces for the new occupations and reassigning the data ~swapping~
            spaceMatrix[(int)dropLocationCoords.y][(int)dropLocationCoords.x].OnRemove();
            spaceMatrix[(int)grabbedTubeCoords.y][(int)grabbedTubeCoords.x].OnRemove();
            // The displaced tube is dropped into the grabbed tube's old space, and the two grid
            // entries are swapped so the tube grid matches the new layout.
            droppedTube.OnDrop(grabbedTubeSpace.transform, grabbedTubeSpace, "");
            tubeMatrix[(int)dropLocationCoords.y][(int)dropLocationCoords.x] = _GrabbedTube;
            tubeMatrix[(int)grabbedTubeCoords.y][(int)grabbedTubeCoords.x] = droppedTube;


        }
        /// <summary>
        /// Stopping a running transition first keeps two rebuilds from overlapping.
        /// </summary>
        private void ActivateWinning()
        {
            if (transitioning != null)
            {
                StopCoroutine(transitioning);
            }
            FModHandler.Play("event:/MiniGameSewers/CorrectPath");
            transitioning = StartCoroutine(TransitionCoroutine());
        }
        /// <summary>
        /// Slides the transition object from y 54 to -54 over 1.5 seconds and rebuilds the level at
        /// the halfway point. All active pooled tubes are reset and deactivated, obstacles are
        /// hidden, the grids are reset and the next map is loaded before SetUpLevel builds it.
        /// After another 0.75 plus 3.5 seconds the overlay is hidden and the countdown starts.
        /// </summary>
        private IEnumerator TransitionCoroutine()
        {
            float duration = 1.5f;
            float restartWait = 3.5f;
            float durationHalf = duration / 2;
            transition.SetActive(true);
            Vector3 initialTransPos = Vector3.up * TRANSITION_EFFECT_POS;
            transition.transform.position = initialTransPos;
            LeanTween.move(transition, -initialTransPos, duration);

            (uiManager as TubingUIManager)?.UpdateLevel();
            yield return new WaitForSeconds(durationHalf);
            dragger.useCheckDrop = false;
            List<GameObject> tubesInUse = builder._AllTubes;
            for (int i = 0; i < tubesInUse.Count; i++)
            {
                // Objects without a Tube component throw here and are only unparented before being
                // deactivated.
                try
                {
                    tubesInUse[i].GetComponent<Tube>().Restart();
                }
                catch
                {
                    tubesInUse[i].transform.SetParent(null);
                }
                tubesInUse[i].SetActive(false);
            }
            for (int i = 0; i < obstacleMatrix.Count; i++)
            {
                obstacleMatrix[i].gameObject.SetActive(false);
            }
            builder.SetUpMatrixes(out spaceMatrix);
            builder._MapReader.SetMap(GetNextLevelIndex());
            SetUpLevel();
            
            dragger.useCheckDrop = true;
            (uiManager as TubingUIManager)?.UpdateTally(true, waterWaitTime);

            yield return new WaitForSeconds(durationHalf + restartWait);
            transition.SetActive(false);
            FirstInputDetected();
        }

        
        /// <summary>
        /// Runs once per game: the flag blocks repeats. Every tube's collider is disabled so no
        /// further swaps happen, and the end panel appears after three seconds.
        /// </summary>
        private void ActivateLosing()
        {
            if (!levelHasEnded)
            {
                levelHasEnded = true;
                
                for (int i = 0; i < tubeMatrix.Count; i++)
                {
                    for (int j = 0; j < tubeMatrix[i].Count; j++)
                    {
                        tubeMatrix[i][j]._ColliderEnabled = false;
                    }
                }
                Invoke(nameof(ActivateEndPanel), TIME_TO_END_PANEL);
            }
        }
        /// <summary>
        /// When progress is saved to the web, the current level is stored as the best level passed
        /// before the finish callback runs and the end screen shows.
        /// </summary>
        private void ActivateEndPanel()
        {
            if (Configuration._Instance._IsWebSaved)
            {
                GameData.Current._MaxTubingLevelsPassed = currentLevel;
                ServerRequestMinigames.Save(MiniGameType.Tubing, GameData.Current._MaxTubingLevelsPassed);
            }
            OnGameFinished?.Invoke();
            FModHandler.SetEventParam("event:/MUSICAS/MusicaSewers", "Resultado", 1);
            uiManager.EndGame();
        }
        /// <summary>
        /// currentLevel starts at 1, and the post-increment returns it before advancing, so with
        /// five maps the indices go 1, 2, 3, 4. After that, currentLevel becomes a random value
        /// from 5 to 9 and the index is that value minus 5, a random map from 0 to 4.
        /// </summary>
        private int GetNextLevelIndex()
        {
            int nextLevelIndex = 0;
            int levelsCount = builder._MapReader._MapsCount;
            if (currentLevel < levelsCount)
            {
                nextLevelIndex = currentLevel++;
            }
            else
            {
                currentLevel = UnityEngine.Random.Range(levelsCount, levelsCount * 2);
                nextLevelIndex = currentLevel - levelsCount;
            }
            return nextLevelIndex;
        }
        /// <summary>
        /// MixTubesInMatrix runs as an argument, so tubeMatrix is filled before the water manager
        /// receives it along with the space grid and the exit coordinates.
        /// </summary>
        private void SetUpLevel()
        {
            water.Clear();
            builder.SetUp(water, out spaceMatrix, out obstacleMatrix);
            water.SetUp(
                builder.MixTubesInMatrix(out tubeMatrix),
                spaceMatrix,
                builder._MapReader._FinalTubeCoor
            );
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Each filled tube plays a coin sound and updates the coin display.
        /// </summary>
        public void TubeFilled()
        {
            FModHandler.Play("event:/MiniGameTaxy/Coin");
            uiManager.UpdateCoins();
        }
        public void OnDisable()
        {
            FModAudioManager.TubingOut();
        }
        private void OnDestroy()
        {
            Dragger.OnCheckDrop -= TubesOverlap;
        }
        #endregion

        private void OnDrawGizmos()
        {
        }
    }
}
