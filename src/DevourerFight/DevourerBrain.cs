/*
 * A tick-based state machine for one devourer, stepped from Update every main.UpdateTime seconds.
 * Ticks are skipped while the game is soft paused or while a running routine sets the local paused
 * flag. Each state starts coroutines that send OnRecover, OnHurt, OnAttack and OnDie to the
 * components on this object, and several of those routines choose the next state themselves. The
 * usual path is BORN, then Spawn sets CHASING. While CHASING, Sense switches to ATTACKING when a
 * player is close. Attack waits out the animation and then sets DISCARDED, which despawns the
 * devourer. HURT returns to CHASING, and DEAD announces the death and despawns.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace DevourerFight {

    [RequireComponent(typeof(Animator))]
    public class DevourerBrain : DevourerModule
    {
        float timer = 0;
        /// <summary>
        /// Write-only. The new state takes effect only on the next tick, so several writes in
        /// between leave just the last one.
        /// </summary>
        public short Paradigm { set { state = value; } }

        [SerializeField] short state;
        short previousState;
        Animator anim;

        /// <summary>
        /// ATTACKING starts Attack again on every tick until Attack changes the state. This flag
        /// makes the extra copies exit at once.
        /// </summary>
        bool isAttacking;

        float discardTimer;

        /// <summary>
        /// -255 matches no case, so the switch does nothing for it.
        /// </summary>
        public const short NONE = -(byte.MaxValue);
        public const short BORN = -1;
        public const short CHASING = 0;
        public const short ATTACKING = 1;
        public const short HURT = 2;
        public const short DEAD = 3;
        public const short DISCARDED = 4;

        const float DISCARD_TIME = 10f;

        /// <summary>
        /// Read right after OnAttack is sent, so it is the length, in seconds, of whatever state
        /// layer 0 is in at that moment.
        /// </summary>
        private float animationWait { get => anim.GetCurrentAnimatorStateInfo(0).length; }

        /// <summary>
        /// Set by Spawn, Hurt and Despawn to hold ticks while they run. Despawn clears it just
        /// before deactivating, so a re-enabled devourer is not left frozen.
        /// </summary>
        bool paused { get; set; }

        protected override void Awake()
        {
            base.Awake();

            anim = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            Paradigm = BORN;
        }

        private void Update()
        {
            // Both returns also skip the timer increment, so paused time never counts toward the
            // next tick.
            if (PauseGameManager.Instance.softPaused) return;
            if (paused) return;

            // The comparison is strict. With UpdateTime 0 a tick runs on every frame after the
            // first increment. With 0.5 it runs on the first frame where the accumulated time
            // exceeds 0.5.
            if (timer > main.UpdateTime)
            {
                timer = 0;
                StateMachine();
            }

            timer += Time.deltaTime;
        }

        private void StateMachine()
        {
            switch (state)
            {
                default:
                    break;
                // Clears leftover routines and the attack flag. Spawn sets CHASING at once, so
                // BORN is handled only once.
                case BORN:
                    {
                        StopAllCoroutines();
                        isAttacking = false;
                        StartCoroutine(Spawn());
                        break;
                    }
                // Stays in CHASING until Sense finds a player, so sensing repeats on every tick.
                case CHASING:
                    {
                        Sense();
                        break;
                    }
                case ATTACKING:
                    {
                        StartCoroutine(Attack());
                        break;
                    }
                // Hurt sets CHASING immediately, so each hurt is handled on one tick only.
                case HURT:
                    {
                        StartCoroutine(Hurt());
                        break;
                    }
                // DEAD is never left, but Despawn sets paused at once, which stops further ticks.
                case DEAD:
                    {
                        StopAllCoroutines();
                        BroadcastMessage("OnDie", SendMessageOptions.DontRequireReceiver);
                        StartCoroutine(Despawn());
                        break;
                    }
                // Despawn without the OnDie message, so death sounds and motion are not played.
                case DISCARDED:
                    {
                        StopAllCoroutines();
                        StartCoroutine(Despawn(false));
                        break;
                    }
            }
        }

        public void Discard()
        {
            // Unregisters with false and deactivates immediately, with no shrink tween, unlike
            // Despawn.
            DFGameManager.Instance.UnregisterDevourer(main, false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// msj chooses whether OnDie is sent to this object's components before the devourer is
        /// unregistered with true. After motionDelay it shrinks over 0.2 s and then deactivates.
        /// </summary>
        private IEnumerator Despawn(bool msj = true)
        {
            paused = true;

            if (msj) SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);

            DFGameManager.Instance.UnregisterDevourer(main, true);

            yield return new WaitForSeconds(main.motionDelay);

            transform.LeanScale(Vector3.zero, .2f).setEase(LeanTweenType.easeInOutBounce).setOnComplete(() =>
            {
                paused = false;
                gameObject.SetActive(false);
            });

            StopAllCoroutines();
        }

        /// <summary>
        /// Cancels tweens on this object, such as a despawn shrink, and sends OnRecover so the
        /// indicator shows and movement is unstunned. It then grows from zero scale one frame
        /// later.
        /// </summary>
        private IEnumerator Spawn()
        {
            LeanTween.cancel(gameObject);
            SendMessage("OnRecover", SendMessageOptions.DontRequireReceiver);

            paused = true;

            transform.localScale = Vector3.zero;
            gameObject.SetActive(true);

            Paradigm = CHASING;
            yield return null;

            transform.LeanScale(Vector3.one, .2f).setEase(LeanTweenType.easeInOutBounce);
            paused = false;

            // If the grow tween has not brought the scale near full after 1 second, CheckScale
            // snaps it to one.
            Invoke("CheckScale", 1);
        }

        /// <summary>
        /// Ticks stay held for motionDelay, the same duration DevourerMotion uses for its knockback
        /// move. OnRecover then ends the stun.
        /// </summary>
        private IEnumerator Hurt()
        {
            SendMessage("OnHurt", SendMessageOptions.DontRequireReceiver);
            Paradigm = CHASING;

            paused = true;

            yield return new WaitForSeconds(main.motionDelay);
            paused = false;

            SendMessage("OnRecover", SendMessageOptions.DontRequireReceiver);
        }

        private IEnumerator Attack()
        {
            if (isAttacking) yield break;

            isAttacking = true;

            SendMessage("OnAttack", SendMessageOptions.DontRequireReceiver);

            yield return new WaitForSeconds(animationWait);

            // An attack always ends in DISCARDED, so a devourer that attacks is despawned without
            // the OnDie message.
            Paradigm = DISCARDED;
            SendMessage("OnRecover", SendMessageOptions.DontRequireReceiver);

            isAttacking = false;
        }

        void CheckScale()
        {
            // Vector3.one has magnitude of about 1.73. At 0.5 or less the grow tween is treated as
            // not having run.
            if (transform.localScale.magnitude <= .5f) transform.localScale = Vector3.one;
        }

        // Sets attacking state if a player is inside range
        private void Sense()
        {
            // DevourerMovement stops at stoppingDistance, so 1.3 times that distance reaches a
            // player the devourer has halted in front of. For example, 2 becomes a sensing range
            // of 2.6.
            float range = main.stoppingDistance * 1.3f;
            Collider[] cols = Physics.OverlapSphere(transform.position, range);

            // Keeps only colliders whose GameObject has a Player component. Any one of them is
            // enough to switch to ATTACKING.
            Collider[] players = System.Linq.Enumerable.Where<Collider>(cols, (Collider col) => col.GetComponent<Player>() != null).ToArray();

            if (players.Length == 0) return;

            Paradigm = ATTACKING;
        }
    }
}
