/*
 * Drives one stacking block. When the player controller raises its release event, each active
 * block subscribed to it starts a coroutine that lets its Rigidbody2D fall straight down until its
 * vertical velocity is no longer negative. The first trigger contact with an object tagged Base
 * scores the landing. It judges the landing perfect or not by the angle to that object, fires the
 * static placement events and unsubscribes the block from further releases. Trigger enter and exit
 * then retag the block itself as Base or Block after a 0.2 second delay, so a landed block can
 * serve as the Base contact for the next one.
 */
using UnityEngine;
using System.Collections;
using System;

namespace TowerBlox
{
    public class BlockFall : MonoBehaviour
    {
        #region Attributes
        [SerializeField] private float speedFall;

        /// <summary>
        /// Added to the block position wherever the dust and perfect effects are spawned on
        /// landing.
        /// </summary>
        [SerializeField] private Vector3 vfxOffset;

        public bool isPosibleFall;
        #endregion

        #region PROPERTIES
        public bool IsPosibleFall { get => isPosibleFall; set => isPosibleFall = value; }
        #endregion

        #region Privates
  
        /// <summary>
        /// Cleared after the first Base contact, so scoring, combo handling and the placement event
        /// run once per block.
        /// </summary>
        private bool entryFirstTime = true;
        private bool isInAir = true;
        /// <summary>
        /// Local position sampled every frame while falling; it is copied to
        /// PlayerController.finalPosition on any trigger entry.
        /// </summary>
        private Vector2 currentPosition;
        private Rigidbody2D rbBlock;
        /// <summary>
        /// Static, so perfect landings are counted across all blocks; the fourth perfect makes it
        /// exceed 3, which raises OnPerfect and resets it to 0.
        /// </summary>
        private static int countPerfect;

        private Coroutine fall;
        private Coroutine toBase;
        private Coroutine toBlock;

        private ParticleSystem[] particles;

        /// <summary>
        /// Raised with the landed block's GameObject after score and game progress are updated.
        /// </summary>
        public static Action<GameObject> OnPutInPlattaform;
        public static Action OnPerfect;

        #endregion

        void Awake()
        {
            IsPosibleFall = false;
            rbBlock = gameObject.GetComponent<Rigidbody2D>();
            particles = GetComponentsInChildren<ParticleSystem>();
            // Removing first is harmless when no handler is attached and keeps this instance from
            // being subscribed twice.
            PlayerController.OnRealeseTower -= Fall;
            PlayerController.OnRealeseTower += Fall;
        }

        private void OnDestroy()
        {
            // The static event keeps a reference to this instance, so the handler is removed
            // before the block is gone.
            PlayerController.OnRealeseTower -= Fall;
        }

        private void Fall()
        {
            // Every block that has run Awake hears the same static event, so inactive ones ignore
            // it.
            if(!gameObject.activeSelf)
            {
                return;
            }

            if (!ClawMovement.starToMoveClaw)
            {
                ClawMovement.starToMoveClaw = true;
            }
            FModHandler.Play("event:/MiniGameBoxes/LoopGancho");
            Debug.Log("22222222222");
            fall = StartCoroutine(FallCoroutine());
        }

        private IEnumerator FallCoroutine()
        {
            // Starts the body moving downward so the exit test after each yielded frame sees
            // negative vertical velocity while it falls.
            rbBlock.velocity = new Vector2(0, -.1f);
            yield return null;

            while (true)
            {
                currentPosition = gameObject.transform.localPosition;
                // Horizontal velocity is cleared every frame so the block drops straight down; the
                // loop ends once it stops falling, for example on coming to rest or after a bounce.
                rbBlock.velocity = new Vector2(0, rbBlock.velocity.y);
                // Constraints are cleared each frame, leaving rotation and both axes free for
                // physics.
                rbBlock.constraints = RigidbodyConstraints2D.None;
                yield return null;

                if (!(rbBlock.velocity.y < 0))
                {
                    break;
                }
            }
        }

        private bool MeasurePerfect(Transform other)
        {
            // Takes the signed angle between straight up and the direction from the other object
            // to this block; directly above gives 0, and any magnitude within PerfectThreshold
            // counts, e.g. 8 degrees off with a threshold of 10 is perfect.
            return Mathf.Abs(Vector3.SignedAngle((transform.position - other.position).normalized, Vector3.up, Vector3.forward)) <= MonoBehaviourSingleton<TBGameManager>.Instance.PerfectThreshold;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.tag == "Base" && entryFirstTime == true)
            {
                // A pending retag to Block from an earlier exit is cancelled so it cannot override
                // the Base retag started next.
                if(toBlock != null)
                {
                    StopCoroutine(toBlock);
                }
                toBase = StartCoroutine(TagToBaseCoroutine());

                // Dust plays on every first Base contact, perfect or not.
                MonoBehaviourSingleton<VisualFXManager>.Instance.PlayVFXAt("dust", transform.position + vfxOffset, Quaternion.Euler(-90, 0, 0));
                if (MeasurePerfect(collision.gameObject.transform))
                {
                    MonoBehaviourSingleton<VisualFXManager>.Instance.PlayVFXAt("blox_perfect", transform.position + vfxOffset);
                    countPerfect++;

                    if(countPerfect > 3)
                    {
                        StopCoroutine(fall);

                        OnPerfect?.Invoke();

                        countPerfect = 0;
                    }
                    MonoBehaviourSingleton<TBGameManager>.Instance.CountCombo();
                }
                else
                {
                    FModHandler.Play("event:/MiniGameBoxes/CajaMal");
                    MonoBehaviourSingleton<TBGameManager>.Instance.ResetCombo();
                }
                MonoBehaviourSingleton<TBGameManager>.Instance.ScorePoints(1);
                MonoBehaviourSingleton<TBGameManager>.Instance.ProgressGame();

                OnPutInPlattaform?.Invoke(this.gameObject);

                // Marked landed and unsubscribed, so a later release does not start another fall
                // for this block.
                entryFirstTime = false;
                PlayerController.OnRealeseTower -= Fall;
                // New stacking height is this block's y plus the full height of its sprite bounds,
                // e.g. y 2 with a 1.5 tall sprite gives 3.5.
                FindObjectOfType<PlayerController>().SetBlockHeight(transform.position.y + GetComponent<SpriteRenderer>().bounds.size.y);
            }
            // Runs on every trigger entry, whatever the other collider's tag.
            PlayerController.finalPosition = currentPosition;
            isInAir = false;
        }

        private void OnTriggerStay2D(Collider2D collision)
        {
            if (collision.tag == "Base")
            {
                StartCoroutine(TagToBaseCoroutine());
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.tag == "Base")
            {
                // The pending Base retag is cancelled so that leaving contact ends with the block
                // tagged Block.
                if (toBase != null)
                {
                    StopCoroutine(toBase);
                }
                toBlock = StartCoroutine(TagToBlockCoroutine());
            }
        }

        /// <summary>
        /// The tag change lags the contact by 0.2 seconds instead of applying in the same physics
        /// step.
        /// </summary>
        IEnumerator TagToBaseCoroutine()
        {
            yield return new WaitForSeconds(.2f);
            gameObject.tag = "Base";
        }

        IEnumerator TagToBlockCoroutine()
        {
            yield return new WaitForSeconds(.2f);
            gameObject.tag = "Block";
        }
    }
}
