/*
 * Drops crane blocks on touch, Down arrow or S. Until the first move is confirmed, that input goes
 * to PauseableMinigameUIManager.OnVerifyingFirstMove instead; FirstInputDetected resumes the game
 * and sets firstMoveMade half a second later. A release frees the hanging block from its
 * DistanceJoint2D, lets it fall and blocks further releases. When BlockFall reports a block on the
 * platform, a coroutine spawns the next random block at the claw, joins it to the claw and
 * re-enables release.
 */
using Attributes;
using System;
using TowerBlox;
using UnityEngine;

namespace TowerBlox
{
    [RequireComponent(typeof(Spawner))]
    public class PlayerController : MonoBehaviour, IFirstInputDetector
    {
        [SerializeField] private GameObject BlockToInstance;
        [SerializeField] private GameObject claw;
        [SerializeField] private IdentifierBlock identifierBlock;
        [SerializeField] private AnimationCurve curveToUpMovement;
        [SerializeField] private GameObject barrierToLose;
        [SerializeField] private Transform parentBlocks;
        [SerializeField] private Cinemachine.CinemachineVirtualCamera cmVirtualCamera;
        [SerializeField] private RectTransform usableAreaMobile, usableAreaPc;
        [SerializeField] private AudioClip releaseClip;

        [SerializeField, Title("Height Settings")] private float focusOffset;

        private TheUIManager ui;
        private int posibleUpPlayer;
        public static event Action OnRealeseTower;
        public static Vector2 finalPosition;
        private Cinemachine.CinemachineBasicMultiChannelPerlin cmNoise;
        private float currentBlockY;
        private Rect activeArea;

        private bool firstMoveMade = false;

        private bool isPosibleRealese = true;
        private bool isPosibleUp = true;

        private DistanceJoint2D disJointBlock;
        private Spawner spawner;

        private void Awake()
        {
            firstMoveMade = false;
            spawner = GetComponent<Spawner>();
            // The assignment replaces any handler already on BlockFall.OnPutInPlattaform rather
            // than adding another one.
            BlockFall.OnPutInPlattaform = (GameObject go) =>
            {
                StartCoroutine(CallNextBlockCoroutine());
            };

            // gets a rect making up 2/3 of the screen, starting at one third of its height
            var rectPos = new Vector2(0, Screen.height/3);
            // Example: on a 1080×1920 screen, rectPos is (0, 640) and the rect is 1080×1280;
            // Screen.height/3 uses integer division.
            activeArea = new Rect(rectPos, new Vector2(Screen.width, Screen.height - rectPos.y));
        }

        private void Start()
        {
        }

        private void Update()
        {
            RealeseTower();
        }

        private void RealeseTower()
        {
            // Before the first move is confirmed, input is checked even while soft-paused, so the
            // first tap can reach the verification callback.
            if (isPosibleRealese && (!MonoBehaviourSingleton<PauseGameManager>.Instance.softPaused || !firstMoveMade))
            {
                if (TouchUtils.GetUsableTouchAtDown() || Input.GetKeyDown(KeyCode.DownArrow) ||
                    Input.GetKeyDown(KeyCode.S))
                {
                    if (!isPosibleUp || !firstMoveMade)
                    {
                        PauseableMinigameUIManager.OnVerifyingFirstMove?.Invoke(this);
                        return;
                    }

                    ReleaseBlock();
                }
            }
        }

        private void ReleaseBlock()
        {
            Debug.Log("Releasing");
            if (isPosibleUp)
            {
                // disJointBlock is set only by the spawn coroutine, so the first block, held by
                // identifierBlock, is released through its own joint.
                if (disJointBlock == null)
                    identifierBlock.CurrentBlock.gameObject.GetComponent<DistanceJoint2D>().enabled = false;
                else
                    disJointBlock.enabled = false;

                identifierBlock.CurrentBlock.gameObject.GetComponent<BlockFall>().IsPosibleFall = true;
                OnRealeseTower?.Invoke();
                FModHandler.Play("event:/MiniGameBoxes/SoltarCaja");
                // posibleUpPlayer counts releases. The first release moves nothing; the second
                // lifts the controller 1 unit over 0.2 s and arms the lose barrier; the third and
                // later releases refocus on the last block.
                if (posibleUpPlayer == 1)
                {
                    gameObject.transform.LeanMoveLocalY(gameObject.transform.localPosition.y + 1f, 0.2f);
                    barrierToLose.gameObject.SetActive(true);
                }
                else if (posibleUpPlayer >= 2)
                {
                    FocusOnLastBlock();
                }

                posibleUpPlayer += 1;
                // Both flags stay false until CallNextBlockCoroutine spawns the next block, which
                // allows one release per landing.
                isPosibleRealese = false;
                isPosibleUp = false;
            }
        }

        private void FocusOnLastBlock()
        {
            // Example: with the controller at (0,5,0), the camera at (0,6,−10), currentBlockY 4
            // and focusOffset 1, camDiag is (0,6,0) and the target is (0,4,0) + (0,−1,0) + (0,1,0)
            // = (0,4,0), reached over 0.7 s.
            var camDiag = Vector3.Scale(Camera.main.transform.position, new Vector3(1, 1, 0));
            var playerPos = new Vector3(transform.position.x, currentBlockY, gameObject.transform.position.z);

            gameObject.transform.LeanMove(playerPos + (transform.position - camDiag) + Vector3.up * focusOffset,
                0.7f);
        }

        private System.Collections.IEnumerator CallNextBlockCoroutine()
        {
            // After game over no block is spawned, so release stays disabled.
            if (!MonoBehaviourSingleton<TBGameManager>.Instance.isGameOver)
            {
                var rd = new System.Random((int)System.DateTime.Now.Ticks);
                disJointBlock = spawner.SpawnRandom<DistanceJoint2D>(rd, claw.transform.position, claw.transform.rotation, parentBlocks);
                disJointBlock.connectedBody = claw.GetComponent<Rigidbody2D>();
                isPosibleRealese = true;
                isPosibleUp = true;
            }
            yield return null;
        }

        public void SetBlockHeight(float f)
        {
            currentBlockY = f;
        }

        private void OnDisable()
        {
            // OnRealeseTower is static and outlives this object, so all its subscribers are
            // removed when the controller is disabled.
            foreach (var d in OnRealeseTower.GetInvocationList())
            {
                try
                {
                    OnRealeseTower -= d as Action;
                }
                catch
                {
                    // ignored
                }
            }
        }
        
        public void FirstInputDetected()
        {
            MonoBehaviourSingleton<PauseGameManager>.Instance.Resume(PauseReason.PausedByApplication);
            // Until the 0.5 s delay ends, taps still go to first-move verification instead of
            // releasing a block.
            Invoke(nameof(InputCaptationDelay), 0.5f);
        }
        
        private void InputCaptationDelay() => firstMoveMade = true;
    }
}
