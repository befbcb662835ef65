/*
 * Runs one round of the Urban Keeper minigame: it waits for the first horizontal input, then
 * alternates between a spawning phase and a transition phase until the UI's end-of-game delegate
 * fires. StageCoroutine takes items from per-kind pools, opens a window on the current building
 * and launches the items from it, then calls ChangeStage. ChangeStage starts ChangeStageCoroutine,
 * which slides the buildings, scrolls the parallax layers for five seconds and hands control to a
 * UI countdown that restarts StageCoroutine. The shared counters stage and stageElements grow by
 * one on every phase change and drive the building used, the number of items, the pause between
 * throws and the coin reward. GameOver saves the result, stops whichever phase coroutine is
 * current and shows the end screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

namespace UrbanKeeper
{
    public class Manager : MonoBehaviour, IMinigameFinished
    {
        // Variables

        #region VariablesDeclarations

        // Manager
        public static Manager instance;

        // Player
        private bool move;

        /// <summary>
        /// Holds the three playable characters; Ptype decides whose Move and Animator components
        /// the manager drives.
        /// </summary>
        [Attributes.Title("Information", order = 0)]
        [Attributes.Indent(1, order = 1)]
        [SerializeField] private Character character;

        // Items
        [Space(order = 2)]
        [Attributes.Subtitle("Items", 0, order = 3)]
        [Attributes.Indent(1, order = 4)]
        [SerializeField] private Transform succulents;
        /// <summary>
        /// Each pool parent Transform is paired with the prefab below it: inactive children of the
        /// parent are reused, and the prefab is instantiated under that parent only when none is
        /// free.
        /// </summary>
        [Attributes.Indent(2, order = 5)]
        [SerializeField] private GameObject succulent;
        [Attributes.Indent(1, order = 6)]
        [SerializeField] private Transform tulips;
        [Attributes.Indent(2, order = 7)]
        [SerializeField] private GameObject tulip;
        [Attributes.Indent(1, order = 8)]
        [SerializeField] private Transform pies;
        [Attributes.Indent(2, order = 9)]
        [SerializeField] private GameObject pie;
        [Attributes.Indent(1, order = 10)]
        [SerializeField] private Transform jars;
        [Attributes.Indent(2, order = 11)]
        [SerializeField] private GameObject jar;
        [Attributes.Indent(1, order = 12)]
        [SerializeField] private Transform baskets;
        [Attributes.Indent(2, order = 13)]
        [SerializeField] private GameObject basket;
        [Attributes.Indent(1, order = 14)]
        [SerializeField] private Transform bottles;
        [Attributes.Indent(2, order = 15)]
        [SerializeField] private GameObject bottle;
        [Attributes.Indent(1, order = 16)]
        [SerializeField] private Transform baffles;
        [Attributes.Indent(2, order = 17)]
        [SerializeField] private GameObject baffle;
        [Attributes.Indent(1, order = 18)]
        [SerializeField] private Transform antiquitys;
        [Attributes.Indent(2, order = 19)]
        [SerializeField] private GameObject antiquity;

        // Stage
        [Space(order = 20)]
        [SerializeField] private int stage;
        /// <summary>
        /// Number of items to throw in the next spawning phase; it grows by one per stage, and
        /// StageCoroutine caps its local copy at 15.
        /// </summary>
        [SerializeField] private int stageElements;
        /// <summary>
        /// Tracks whichever phase coroutine was started last, spawning or transition, so GameOver
        /// can stop the one currently running.
        /// </summary>
        private Coroutine stageCoroutine;
        /// <summary>
        /// World-unit spacing passed to every Build when the buildings slide between stages.
        /// </summary>
        private float distanceBetweenBuilds = 3;

        // Enviroment
        [Space(order = 21)]
        [Attributes.Subtitle("Enviroment", 0, order = 22)]
        [Attributes.Indent(1, order = 23)]
        [SerializeField] private SpriteRenderer backgroundSpriteRenderer;
        [Attributes.Indent(1, order = 24)]
        [SerializeField] private SpriteRenderer backBuildsSpriteRenderer;
        [Attributes.Indent(1, order = 25)]
        [SerializeField] private Transform builds;
        /// <summary>
        /// Only the y component is used, as an extra vertical offset added to the spawn point above
        /// a window's bottom edge.
        /// </summary>
        [Attributes.Indent(2, order = 26)]
        [SerializeField] private Vector2 windowsOffset;
        [Attributes.Subtitle("Floor", 1, order = 27)]
        [Attributes.Indent(2, order = 28)]
        [SerializeField] private SpriteRenderer floorSpriteRenderer;
        /// <summary>
        /// Units per second added to floorDistance while the transition scroll runs.
        /// </summary>
        [Attributes.Indent(2, order = 29)]
        [SerializeField] private float speed;
        /// <summary>
        /// Accumulated scroll amount fed to the background, back-building and floor shaders; it
        /// never resets, so the scroll continues from where the last transition stopped.
        /// </summary>
        private float floorDistance;

        // UI
        [Attributes.Title("UI", order = 30)]

        [Attributes.Name("UI Manager", 0, order = 31)]
        [SerializeField] private MultiplatformPortrait platform;

        [Attributes.Subtitle("Restrictions", 0, order = 35)]
        [Attributes.Name("PC", 1, order = 36)]
        [SerializeField] private RectTransform pcRestriction;
        [Attributes.Name("Mobile", 1, order = 37)]
        [SerializeField] private RectTransform mobileRestriction;
        /// <summary>
        /// Set to the PC restriction rect in Start and exposed for other components to read.
        /// </summary>
        [HideInInspector] public RectTransform restriction;

        /// <summary>
        /// Invoked from GameOver before the coroutine is stopped and the end screen is shown.
        /// </summary>
        public System.Action OnGameFinished { get; set; }

        #endregion

        // Properties

        public bool Pmove
        {
            get
            {
                return move;
            }
            // Setting true only stores the flag; setting false also halts the active character at
            // once.
            set
            {
                move = value;
                // Zeroing the velocity keeps the character from drifting after input is locked,
                // for example during a stage transition or after game over.
                if (!move)
                {
                    switch (character.Ptype)
                    {
                        case Character.Type.boy:
                            character.Pboy.GetComponent<Move>().ChangeVelocity(Vector2.zero);
                            break;
                        case Character.Type.girl:
                            character.Pgirl.GetComponent<Move>().ChangeVelocity(Vector2.zero);
                            break;
                        case Character.Type.robot:
                            character.Probot.GetComponent<Move>().ChangeVelocity(Vector2.zero);
                            break;
                        // A type outside the three known ones leaves the velocity unchanged.
                        default:
                            break;
                    }
                }
            }
        }
        public Character Pcharacter
        {
            get
            {
                return character;
            }
        }
        public Transform Pfloor { get { return floorSpriteRenderer.gameObject.transform; } }

        public enum Sound { launch, get, devorator, window, crash, glass, win, lose, boyStep, girlStep, robotStep, contador }

        /// <summary>
        /// The static instance is overwritten on every Awake, so the most recently loaded manager
        /// is the one other components reach. The audio entry call is paired with the exit call in
        /// OnDisable.
        /// </summary>
        private void Awake()
        {
            instance = this;
            FModAudioManager.UrbanKeeperIn();
        }

        /// <summary>
        /// Defaults the restriction to the PC rect, then wires GameOver to the UI's end-of-game
        /// signal before setting up the UI.
        /// </summary>
        private void Start()
        {
            restriction = pcRestriction;

            // Logs how many handlers a previous run left on the static delegate; static delegates
            // survive scene reloads.
            if (UrbanKeeperUIManager.OnEndGame != null) Debug.Log(UrbanKeeperUIManager.OnEndGame.GetInvocationList().Length);
            // Clearing before subscribing leaves GameOver as the delegate's single handler, so a
            // reloaded scene does not call GameOver twice.
            UrbanKeeperUIManager.OnEndGame = null;
            UrbanKeeperUIManager.OnEndGame += GameOver;
            platform.UiManager.SetUp();
        }

        private void OnEnable()
        {
            
        }

        /// <summary>
        /// Starts the first stage on the first horizontal key press, but only while the game is
        /// unpaused and the UI has not yet recorded a first move.
        /// </summary>
        private void Update()
        {
            if (Time.timeScale == 1 && !platform.UiManager._FirstMoveMade)
            {
                if (Input.GetAxisRaw("Horizontal") > 0 || Input.GetAxis("Horizontal") < 0)
                {
                    Pmove = true;
                    stage++;
                    stageElements++;
                    // The first stage skips ChangeStageCoroutine, so there is no building slide or
                    // countdown before the first throws.
                    stageCoroutine = StartCoroutine(StageCoroutine());
                }
            }
        }

        /// <summary>
        /// Locks the player, advances both counters and starts the transition. Called by
        /// StageCoroutine once every item of a stage is thrown and the last one has landed.
        /// </summary>
        public void ChangeStage()
        {
            Pmove = false;
            stage++;
            stageElements++;
            stageCoroutine = StartCoroutine(ChangeStageCoroutine());
            print("Stage changed");
            // Counts one more building passed toward the goals system.
            GoalsController.ModifieGoalsValues("_TotalBuildingsPassed", 1);
        }

        /// <summary>
        /// Waits for loading to finish, plays the transition when stage is above 1, and then starts
        /// the UI countdown. The countdown's callback re-enables movement and starts the next
        /// StageCoroutine, which closes the stage loop.
        /// </summary>
        private IEnumerator ChangeStageCoroutine()
        {
            while (Loading.LoadingIsPlaying())
            {
                yield return null;
            }

            float t;
            t = Time.time;

            // With the counters already advanced by ChangeStage, stage is 1 only if it started at
            // 0. In that case the slide and scroll are skipped and the code goes straight to the
            // countdown.
            if (stage > 1)
            {
                for (int i = 0; i < builds.childCount; i++)
                {
                    // The last argument centres the row: with 5 buildings it is -3 * 4 / 2 = -6,
                    // so the buildings sit from -6 to +6.
                    builds.GetChild(i).gameObject.GetComponent<Build>().MoveHorizontalBuild(stage, distanceBetweenBuilds, -distanceBetweenBuilds * (builds.childCount - 1) / 2);
                }

                Move move = null;
                switch (character.Ptype)
                {
                    case Character.Type.boy:
                        move = character.Pboy.GetComponent<Move>();
                        break;
                    case Character.Type.girl:
                        move = character.Pgirl.GetComponent<Move>();
                        break;
                    case Character.Type.robot:
                        move = character.Probot.GetComponent<Move>();
                        break;
                }
                move.Rotate();
                // The walking animation is sped up while the world scrolls under the character,
                // making it look like the character walks to the next building.
                move.antr.speed = 0.925f;
                move.antr.SetFloat("Speed", Mathf.Abs(1.3f));

                // Scrolls for five seconds of game time. The background moves at 1/50 and the back
                // buildings at 1/10 of the floor's speed, which gives the parallax depth.
                while (Time.time <= t + 5)
                {
                    backgroundSpriteRenderer.material.SetFloat("_Move", floorDistance / 50);
                    backBuildsSpriteRenderer.material.SetFloat("_Move", floorDistance / 10);
                    floorSpriteRenderer.material.SetFloat("_Move", floorDistance);
                    yield return null;
                    floorDistance += speed * Time.deltaTime;
                }

                Animator animator = null;
                switch (character.Ptype)
                {
                    case Character.Type.boy:
                        animator = character.Pboy.GetComponent<Animator>();
                        break;
                    case Character.Type.girl:
                        animator = character.Pgirl.GetComponent<Animator>();
                        break;
                    case Character.Type.robot:
                        animator = character.Probot.GetComponent<Animator>();
                        break;
                }

                // Restores normal playback and sets Speed to 0 so the character stands idle before
                // the countdown.
                animator.speed = 1;
                animator.SetFloat("Speed", 0f);
            }

            (platform.UiManager as UrbanKeeperUIManager).CountDown(() => { Pmove = true; stageCoroutine = StartCoroutine(StageCoroutine()); });
        }
    
        /// <summary>
        /// Throws one stage's worth of items: for each one it picks a pool, opens a window on the
        /// current building, places and launches the item, and may pause. After the last item it
        /// waits for that item to land, then calls ChangeStage.
        /// </summary>
        private IEnumerator StageCoroutine()
        {
            // A local copy is counted down, so the field keeps the stage's total for the next
            // stage's increment.
            int stageElements = this.stageElements;
            if (stageElements > 15) stageElements = 15;

            while (stageElements > 0)
            {
                Item item = null;
                // The integer overload excludes the upper bound, so the result is 0 to 7, one
                // value per item kind.
                int rand = UnityEngine.Random.Range(0, 8);
                switch (rand)
                {
                    case 0:
                        for (int i = 0; i < succulents.childCount; i++)
                        {
                            // The loop does not stop at the first match, so the last inactive
                            // child found is the one reused.
                            if (!succulents.GetChild(i).gameObject.activeSelf) item = succulents.GetChild(i).gameObject.GetComponent<Item>();
                        }
                        // A new pooled item is created under its pool parent only when every
                        // existing one is active.
                        if (item == null) item = Instantiate(succulent, succulents).GetComponent<Item>();
                        break;
                    case 1:
                        for (int i = 0; i < tulips.childCount; i++)
                        {
                            if (!tulips.GetChild(i).gameObject.activeSelf) item = tulips.GetChild(i).gameObject.GetComponent<Item>();
                        }
                        if (item == null) item = Instantiate(tulip, tulips).GetComponent<Item>();
                        break;
                    case 2:
                        for (int i = 0; i < pies.childCount; i++)
                        {
                            if (!pies.GetChild(i).gameObject.activeSelf) item = pies.GetChild(i).gameObject.GetComponent<Item>();
                        }
                        if (item == null) item = Instantiate(pie, pies).GetComponent<Item>();
                        break;
                    case 3:
                        for (int i = 0; i < jars.childCount; i++)
                        {
                            if (!jars.GetChild(i).gameObject.activeSelf) item = jars.GetChild(i).gameObject.GetComponent<Item>();
                        }
                        if (item == null) item = Instantiate(jar, jars).GetComponent<Item>();
                        break;
                    case 4:
                        for (int i = 0; i < baskets.childCount; i++)
                        {
                            if (!baskets.GetChild(i).gameObject.activeSelf) item = baskets.GetChild(i).gameObject.GetComponent<Item>();
                        }
                        if (item == null) item = Instantiate(basket, baskets).GetComponent<Item>();
                        break;
                    case 5:
                        for (int i = 0; i < bottles.childCount; i++)
                        {
                            if (!bottles.GetChild(i).gameObject.activeSelf) item = bottles.GetChild(i).gameObject.GetComponent<Item>();
                        }
                        if (item == null) item = Instantiate(bottle, bottles).GetComponent<Item>();
                        break;
                    case 6:
                        for (int i = 0; i < baffles.childCount; i++)
                        {
                            if (!baffles.GetChild(i).gameObject.activeSelf) item = baffles.GetChild(i).gameObject.GetComponent<Item>();
                        }
                        if (item == null) item = Instantiate(baffle, baffles).GetComponent<Item>();
                        break;
                    case 7:
                        for (int i = 0; i < antiquitys.childCount; i++)
                        {
                            if (!antiquitys.GetChild(i).gameObject.activeSelf) item = antiquitys.GetChild(i).gameObject.GetComponent<Item>();
                        }
                        if (item == null) item = Instantiate(antiquity, antiquitys).GetComponent<Item>();
                        break;
                }

                // The index is (stage - 1) mod 5, written with integer division: stage 7 gives 6 -
                // 5 = 1. Building children 0 to 4 are therefore cycled, and builds needs at least
                // five children.
                Build build = builds.GetChild((stage - 1) - ((stage - 1) / 5 * 5)).gameObject.GetComponent<Build>();
                Transform window = build.GetWindow(stage).transform;
                // A window with a child holds an animated occupant; it opens first, and the throw
                // waits for its "Open" clip to play out.
                if (window.childCount > 0)
                {
                    Animator animator = window.GetComponentInChildren<Animator>();
                    animator.SetTrigger("open");
                    // An "Eyes" controller marks the devorator occupant, which has its own sound;
                    // every other occupant uses the plain window sound.
                    if (animator.runtimeAnimatorController.name == "Eyes") PlaySound(Sound.devorator);
                    else PlaySound(Sound.window);
                    AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
                    for (int i = 0; i < clips.Length; i++)
                    {
                        if (clips[i].name == "Open")
                        {
                            yield return new WaitForSeconds(clips[i].length);
                        }
                    }
                }

                // Half the window's world size, taking sprite pixels at 100 per unit. A 200x100 px
                // sprite at scale 1 gives (1, 0.5).
                Vector2 size = new Vector2(window.lossyScale.x * (window.GetComponent<SpriteRenderer>().sprite.rect.width / 100) / 2, window.lossyScale.y * (window.GetComponent<SpriteRenderer>().sprite.rect.height / 100) / 2);
                // A window wider than tall that has an occupant restricts the throw to the right
                // of centre, between 0 and size.x / 2, instead of the full -size.x / 2 to size.x /
                // 2 span.
                bool hardShot = size.x > size.y && window.childCount > 0;
                // Y puts the item's collider bottom on the window's bottom edge, plus the
                // configured offset.
                item.transform.position = new Vector3(window.position.x + Random.Range(hardShot ? 0 : -size.x / 2, size.x / 2), window.position.y - size.y + item.gameObject.GetComponent<BoxCollider2D>().bounds.extents.y + windowsOffset.y, window.position.z);
                item.gameObject.SetActive(true);
                item.Move(true);
                PlaySound(Sound.launch);
                stageElements--;

                // The chance of a pause and its length both shrink with stage. At stage 1 there is
                // a 90% chance of waiting 4 s, at stage 4 a 60% chance of 1 s, at stage 5 a 50%
                // chance of 0.25 s, and from stage 10 on there is no pause.
                if (Random.Range(0,10) < 10 - Mathf.Clamp(stage, 0,10)) yield return new WaitForSeconds(5 - Mathf.Clamp(stage,0,4.75f));

                // Only the final item is awaited, so the transition does not start while it is
                // still in the air.
                if (stageElements == 0)
                {
                    while (item.isFalling)
                    {
                        yield return null;
                    }
                }
                item = null;
            }

            // ChangeStage replaces stageCoroutine with the transition coroutine, and this
            // coroutine then ends.
            ChangeStage();
        }

        /// <summary>
        /// Stop update functionality and show Game over canvas with the final record of this game
        /// </summary>
        public void GameOver()
        {
            // stage - 1 is stored because the stage in progress was not completed.
            if(Configuration._Instance._IsWebSaved)
            {
                GameData.Current._MaxBuildingsPassed = stage - 1;
                ServerRequestMinigames.Save(MiniGameType.UrbanKeeper, GameData.Current._MaxBuildingsPassed);
            }

            OnGameFinished?.Invoke();
            // Stops whichever phase, spawning or transition, was started last.
            StopCoroutine(stageCoroutine);
            Pmove = false;
            // Switches the round's music to its result state.
            FModHandler.SetEventParam("event:/MUSICAS/MusicaUrbanK", "Resultado", 1);

            platform.UiManager.EndGame();
        }

        /// <summary>
        /// Maps each sound to an FMOD event path and plays it; crash and glass share the same
        /// event.
        /// </summary>
        public void PlaySound(Sound sound)
        {
            string path = "";
            switch (sound)
            {
                case Sound.launch:
                    path = "event:/MiniGameUrban/LanzarObjeto";
                    break;
                case Sound.get:
                    path = "event:/MiniGameUrban/Portal";
                    break;
                case Sound.devorator:
                    path = "event:/MiniGameUrban/Aparece Devorador";
                    break;
                case Sound.window:
                    path = "event:/MiniGameUrban/Ventana";
                    break;
                case Sound.crash:
                    path = "event:/MiniGameUrban/RomperObjeto";
                    break;
                case Sound.glass:
                    path = "event:/MiniGameUrban/RomperObjeto";
                    break;
                case Sound.boyStep:
                    path = "event:/Pasos/PasosBoy";
                    break;
                case Sound.girlStep:
                    path = "event:/Pasos/PasosGirl";
                    break;
                case Sound.robotStep:
                    path = "event:/Pasos/PasosRobot";
                    break;
                case Sound.contador:
                    path = "event:/MiniGameTaxy/Conteo";
                    break;
            }

            FModHandler.Play(path);

        }

        /// <summary>
        /// Leaves the minigame's audio state entered in Awake.
        /// </summary>
        private void OnDisable()
        {
            FModAudioManager.UrbanKeeperOut();
        }

        /// <summary>
        /// Only updates the UI tally; the UI manager decides what being hurt means.
        /// </summary>
        public void HurtPlayer()
        {
            platform.UiManager.UpdateTally();
        }

        public void GiveCoinsToPlayer()
        {
            // The reward grows with stage and is capped: stage 1 gives 2, stage 2 gives 4, stage 3
            // gives 6, and stage 4 or later gives 8.
            platform.UiManager.UpdateCoins(stage<4? 2 * stage : 8);
        }
    }
}
