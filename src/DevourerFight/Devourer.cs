/*
 * An enemy component that holds health, a randomly chosen faction figure, a randomized speed and
 * stopping distance, and the hit check for its attacks. It drives the companion DevourerBrain only
 * by setting its Paradigm on enable, on hurt and on death. The brain then sends messages back to
 * this object: OnHurt, OnRecover and OnDie hide, restore or reroll the faction indicator. OnHit
 * arrives from DevourerMotion while the attack animation's curve is active. One DevourerFigureData
 * asset is shared by all instances through a static field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace DevourerFight
{
    [RequireComponent(typeof(Animator), typeof(DevourerBrain))]
    public class Devourer : MonoBehaviour, IDamageable, IDamager
    {
        /// <summary>
        /// Cached in Awake, so OnEnable and GetHurt can set the brain's state without another
        /// lookup.
        /// </summary>
        private DevourerBrain brain;
        public string alias;

        // Game variables
        [Attributes.Title("Life")]
        public int BaseLife;
        /// <summary>
        /// Rerolled on every fresh enable and, if changeFactionWhenHurt is set, again after a hurt
        /// that leaves health above zero.
        /// </summary>
        public Figures faction;
        [SerializeField] SpriteRenderer factionIndicator;
        public bool changeFactionWhenHurt = false;
        /// <summary>
        /// Local position of the indicator after SetFigure placed it, so OnRecover can tween the
        /// indicator back to it.
        /// </summary>
        Vector3 localPosIndicator;

        [SerializeField] int health;
        /// <summary>
        /// Guards OnEnable so initialization runs once per life. Die and OnDisable clear it, so the
        /// next enable rerolls everything.
        /// </summary>
        bool alive = false;

        // Motion
        [Attributes.Title("Motion")]
        public AnimationCurve shakeNoise;
        public ParticleSystem hurtParticles;
        public float motionDelay;

        // Movement
        [Attributes.Title("Movement")]
        public float yPlane;
        public float BaseSpeed;
        /// <summary>
        /// minSpeed..maxSpeed and stopMin..stopMax are the ranges OnEnable draws BaseSpeed and
        /// stoppingDistance from, which overwrites the inspector values.
        /// </summary>
        [HideInInspector] public float minSpeed;
        [HideInInspector] public float maxSpeed;
        public float stoppingDistance;
        [HideInInspector] public float stopMin;
        [HideInInspector] public float stopMax;

        // Brain
        [Attributes.Title("Brain")]
        [Tooltip("Time in seconds per brain iteration, 0 means every frame")]
        public float UpdateTime;

        // Attack
        [Attributes.Title("Attack")]
        public Vector3 attackPoint;
        public float attackCheckRadius;
        public string activeColliderCurveId;
        /// <summary>
        /// Counted in rendered frames, not seconds: with 15, OnHit is ignored for the next 15
        /// frames after a check.
        /// </summary>
        [SerializeField] int frameCooldown = 15;
        bool canAttack = true;
        public bool loseCoins = true;

        static DevourerFigureData figureData;

        private void OnValidate()
        {
            if (UpdateTime < 0)
                UpdateTime = 0;

            if (stoppingDistance < 0) stoppingDistance = 0;
        }

        private void Awake()
        {
            brain = GetComponent<DevourerBrain>();

            // Loaded once for every instance. If the asset is missing the field stays null and the
            // next Awake tries again.
            if (figureData == null) figureData = Resources.Load<DevourerFigureData>("Devourer Figures");
        }

        private void OnEnable()
        {
            if (alive) return;

            alive = true;
            
            // Value 0 is skipped, so a NONE-style first entry is never chosen.
            System.Random rnd = new System.Random(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
            // Next(1, n) returns 1 to n-1, where n is the number of names in Figures, and that
            // integer is cast to the enum.
            faction = (Figures)rnd.Next(1, Enum.GetNames(typeof(Figures)).Length);
            figureData.SetFigure(faction, factionIndicator);

            // After 3 seconds CheckFaction applies the figure again if CheckFigure reports that it
            // should.
            Invoke("CheckFaction", 3);

            // Read after SetFigure, so it holds the position SetFigure left, which OnRecover later
            // returns to.
            localPosIndicator = factionIndicator.transform.localPosition;

            BaseSpeed = UnityEngine.Random.Range(minSpeed, maxSpeed);
            stoppingDistance = UnityEngine.Random.Range(stopMin, stopMax);

            health = BaseLife;

            // The brain reads this on its next tick and starts its spawn routine.
            brain.Paradigm = DevourerBrain.BORN;

            System.Random rng = new System.Random(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
            // Next(length) gives an index from 0 to length-1, so any entry of nameBank can be
            // picked.
            gameObject.name = nameBank[rng.Next(nameBank.Length)];
        }

        // DAMAGE INTERFACE
        public void GetHurt(IDamager Instigator)
        {
            // Only Player instigators cost health. Each call removes exactly one point, whatever
            // the instigator's damage value.
            if (Instigator is Player) // If hurts eyeball its redundant, as eyeball madates damage by itself
            {
                // HURT is set before the check below. On a killing hit Die overwrites it with DEAD
                // in the same call, and because the brain reads state only on its tick, it sees
                // DEAD and never HURT.
                brain.Paradigm = DevourerBrain.HURT;

                Debug.Log("A");
                health--;

                if (health <= 0)  // If not it will send a killing message to devourer when eyeball is redundant, because eyeball damage is never 0
                    Die();
            }
        }

        // DAMAGER INTERFACE
        [field: SerializeField]
        [field: Attributes.Name("Damage", 0)]
        public float damage { get; set; }
        /// <summary>
        /// Passes itself as the instigator, so the victim can check what kind of damager hit it.
        /// </summary>
        public void Hurt(IDamageable victim)
        {
            victim.GetHurt(this);
        }

        // MAIN FUNCTIONS
        public void Die()
        {
            // Clearing alive lets the next OnEnable initialize again.
            alive = false;

            brain.Paradigm = DevourerBrain.DEAD;
        }

        /// <summary>
        /// Sent by the brain when hurt and also reached through OnDie. It stops indicator tweens
        /// and hides the indicator's parent until OnRecover.
        /// </summary>
        public void OnHurt()
        {
            LeanTween.cancel(factionIndicator.gameObject);

            hurtParticles?.Play();

            factionIndicator.transform.parent.gameObject.SetActive(false);
            Debug.Log(factionIndicator.transform.parent.gameObject.name);

            // Runs only when the hurt did not kill. The new faction comes from the same 1..n-1
            // range and can equal the current one.
            if (changeFactionWhenHurt && health > 0) // Si no se ha muerto
            {
                System.Random rnd = new System.Random((int)DateTime.Now.Ticks);
                Figures newFac = (Figures)rnd.Next(1, Enum.GetNames(typeof(Figures)).Length);
                // The manager is called before the field is updated, so during the call faction
                // still holds the old value.
                DFGameManager.Instance.MigrateDevourer(this, newFac);
                faction = newFac;

                figureData.SetFigure(faction, factionIndicator);
                localPosIndicator = factionIndicator.transform.localPosition;
            }
        }

        /// <summary>
        /// Cancels any running indicator tween first, so the 0.1 s move back to the cached position
        /// is not fought by another tween.
        /// </summary>
        public void OnRecover()
        {
            LeanTween.cancel(factionIndicator.gameObject);
            factionIndicator.transform.LeanMoveLocal(localPosIndicator, .1f);

            factionIndicator.transform.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Runs the attack hit check. Repeated calls while the attack curve stays active are
        /// blocked by canAttack.
        /// </summary>
        public void OnHit()
        {
            if (!canAttack) return;

            Vector3 pos = transform.position;
            // attackPoint is taken in local axes: (0, 0, 1.5) puts the sphere 1.5 units in front
            // of the devourer, whichever way it faces.
            Vector3 point = pos + transform.right * attackPoint.x + transform.up * attackPoint.y + transform.forward * attackPoint.z;

            Collider[] cols = Physics.OverlapSphere(point, attackCheckRadius);

            List<Player> playerCols = new List<Player>();

            foreach (Collider col in cols)
            {
                // A player with several colliders inside the sphere is hurt only once per call.
                if (col.TryGetComponent(out Player play) && !playerCols.Contains(play))
                {
                    Hurt(play);
                    playerCols.Add(play);
                }
            }

            // The cooldown starts after every check that passed the guard, whether or not a player
            // was hit.
            StartCoroutine(SetAttackCooldown());
        }

        public void OnDie()
        {
            // When death came through GetHurt, health is 0 or less here, so OnHurt skips the
            // faction change.
            OnHurt();
        }

        private IEnumerator SetAttackCooldown()
        {
            canAttack = false;

            for (int i = 0; i < frameCooldown; i++)
                yield return null;

            canAttack = true;
        }

        private void CheckFaction()
        {
            if (figureData.CheckFigure(faction, factionIndicator)) figureData.SetFigure(faction, factionIndicator);
        }

        public void Discard()
        {
            brain.Discard();
        }

        /// <summary>
        /// Unity stops coroutines when the object is deactivated, so a running cooldown would never
        /// reset canAttack. Resetting here, and clearing alive, lets a re-enabled devourer attack
        /// and reinitialize.
        /// </summary>
        private void OnDisable()
        {
            canAttack = true;
            alive = false;
        }

        /// <summary>
        /// OnEnable renames the GameObject to a random entry from this list.
        /// </summary>
        private static string[] nameBank = new string[]
        {
            "Orvin",
            "Pelka",
            "Brando",
            "Brenda",
            "Tomasz",
            "Zed Rhymer",
            "❤❤❤ Quilo ❤❤❤",
            "Sir Fennick the Bold",
            "Little Borrin the Great",
            "Beat Maker",
            "The Tutor",
            "Vrellix"
        };
    }
}
