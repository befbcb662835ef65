/*
 * Holds the components that react to the messages sent by DevourerBrain, all built on a base class
 * that caches the Devourer on the same object. DevourerMotion drives the Animator and a random
 * knockback, and sends OnHit on each physics step while the configured animation curve is
 * positive. DevourerMovement steers toward the player on a fixed height unless a hurt, death or
 * attack message has stunned it. DevourerSounds plays an audio event through FModHandler for
 * enable, hurt, hit and death.
 */
using UnityEngine;

namespace DevourerFight
{
    [RequireComponent(typeof(Devourer))]
    public abstract class DevourerModule : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. Subclasses that override Awake call base.Awake first so that main is
        /// available.
        /// </summary>
        protected Devourer main;

        protected virtual void Awake()
        {
            main = GetComponent<Devourer>();
        }
    }

    [RequireComponent(typeof(Animator))]
    public class DevourerMotion : DevourerModule
    {
        private Animator anim;

        const string ATTACKING_STATE = "Attack";
        const string IDLE_STATE = "Idle";

        protected override void Awake()
        {
            base.Awake();

            anim = GetComponent<Animator>();
        }

        private void FixedUpdate()
        {
            // activeColliderCurveId names an Animator float parameter. While it is above zero,
            // OnHit reaches every receiver on this object on each FixedUpdate, and Devourer limits
            // its own hit checks with a frame cooldown.
            if (anim.GetFloat(main.activeColliderCurveId) > 0) SendMessage("OnHit");
        }

        private void HurtMotion()
        {
            // An interrupted attack animation is cut straight to Idle.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName(ATTACKING_STATE)) anim.Play(IDLE_STATE);

            Vector2 rndDir = Random.insideUnitCircle;
            // A random horizontal direction. If insideUnitCircle returns exactly zero, the
            // normalized vector is zero and the devourer does not move.
            Vector3 dir = new Vector3(rndDir.x, 0, rndDir.y).normalized;

            // Moves 5 world units over motionDelay, using shakeNoise as the easing curve.
            transform.LeanMove(transform.position + dir * 5, main.motionDelay).setEase(main.shakeNoise);
        }

        void OnHurt()
        {
            HurtMotion();
        }

        void OnRecover()
        {
            anim.SetTrigger("Recover");
        }

        void OnDie()
        {
            HurtMotion();
        }

        void OnAttack()
        {
            anim.SetTrigger(ATTACKING_STATE);
        }
    }

    public class DevourerMovement : DevourerModule
    {
        /// <summary>
        /// Set by OnHurt, OnDie and OnAttack, and cleared by OnRecover and on disable, so a pooled
        /// devourer starts able to move.
        /// </summary>
        bool stunned;

        private void Update()
        {
            Move();
        }

        private void Move()
        {
            if (stunned) return;

            Player obj = DFGameManager.Instance.Player;

            // Stops short at stoppingDistance. Sense in DevourerBrain looks 1.3 times further, so
            // a devourer that stopped here can still see the player.
            if (PauseGameManager.Instance.softPaused || Vector3.Distance(transform.position, obj.transform.position) <= main.stoppingDistance) return;

            Vector3 dir = (obj.transform.position - transform.position).normalized;

            transform.Translate(dir * main.BaseSpeed * Time.deltaTime, Space.World);
            // Pins the height to yPlane after each step, so movement stays on the horizontal
            // plane.
            transform.position = new Vector3(transform.position.x, main.yPlane, transform.position.z);

            transform.LookAt(obj.transform);
            // Zeroing the X angle after LookAt removes the pitch, so the devourer turns only
            // around the vertical axis and does not tilt toward the player.
            transform.localEulerAngles = Vector3.Scale(transform.localEulerAngles, new Vector3(0, 1, 1));
        }
        public void OnHurt()
        {
            stunned = true;
        }

        public void OnRecover()
        {
            stunned = false;
        }

        public void OnDie()
        {
            stunned = true;
        }

        public void OnAttack()
        {
            stunned = true;
        }

        private void OnDisable()
        {
            stunned = false;
        }
    }

    public class DevourerSounds : DevourerModule
    {
        public void OnEnable()
        {
            FModHandler.Play("event:/UserInteface/DevTension");
        }

        public void OnHurt()
        {
            FModHandler.Play("event:/MiniGameDevo/DanoDev");
        }

        public void OnHit()
        {
            FModHandler.Play("event:/MiniGameDevo/AttackDev");
        }

        public void OnDie()
        {
            FModHandler.Play("event:/MiniGameDevo/MuerteDev");
        }
    }
}
