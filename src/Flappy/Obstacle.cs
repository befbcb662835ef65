/*
 * Moves a hazard along one axis at a speed tied to the Flappy game's progression value and damages
 * any IDamageable it collides with. Because OnTouched is static, one hit runs every live
 * obstacle's handler: each raises OnDestroyed and deactivates itself. The exception is
 * ObstacleSpawner.lastSpawned, which is instead parked 100 units up and stopped, so the spawner
 * still holds an active reference whose distance check passes.
 */
using System;
using UnityEngine;
using static UnityEngine.Animations.Axis;

namespace Flappy
{
    public class Obstacle : MonoBehaviour, IDamager
    {
        [Attributes.Title("Motion")]
        [SerializeField] private UnityEngine.Animations.Axis axisMovement = X;
        [SerializeField] private bool relative = true;
        [SerializeField] private bool invert = false;
        [SerializeField] private float speed = 1f;
        [SerializeField] private float progressionFactor;
        /// <summary>
        /// The inspector speed, kept as the base that progression adds to.
        /// </summary>
        private float startSpeed;

        [Attributes.Title("Misc")]
        [SerializeField] private GameObject[] markedChildrenForActivation;
        public float width;
        [Range(0, 1)] public float yWeight;

        public float damage { get; set; }
        
        public bool canMove;

        public static System.Action OnTouched;
        public static System.Action<GameObject> OnDestroyed;
        private System.Action onTouched;


        void Awake()
        {
            FBGameManager._Instance.OnProgress += SetSpeed;
            // Captured before SetSpeed overwrites speed.
            startSpeed = speed;
            damage = 1;
            // canMove must be true before the SetSpeed call below, because SetSpeed ignores
            // changes while canMove is false.
            canMove = true;
            SetSpeed(FBGameManager._Instance._ProgressionValue);

            onTouched = () =>
            {
                OnDestroyed?.Invoke(gameObject);

                if (ObstacleSpawner.lastSpawned != this)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    transform.position = Vector3.up * 100f;
                    canMove = false;
                    SetSpeed(0);
                }
            };
            // Every instance adds its own handler to the shared static event, so invoking it once
            // notifies all obstacles.
            OnTouched += onTouched;
        }

        private void OnDestroy()
        {
            // Removing the handler keeps destroyed instances from being invoked later.
            OnTouched -= onTouched;
        }

        private void OnEnable()
        {
            if (markedChildrenForActivation != null)
            {
                foreach (GameObject child in markedChildrenForActivation)
                {
                    child.SetActive(true);
                }
            }
        }

        private void OnDisable()
        {
            // ObstacleSpawner sets canMove back to true when it reuses this obstacle, before
            // reapplying the speed.
            canMove = false;
        }

        private void Update()
        {
            if (MonoBehaviourSingleton<PauseGameManager>.Instance.softPaused) { return; }
            Move();
        }

        void Move()
        {
            // Any Axis value other than X, Y or Z leaves this diagonal Vector3.one.
            Vector3 vecAxis = Vector3.one;

            switch (axisMovement)
            {
                case X:
                    vecAxis = relative ? transform.right : Vector3.right;
                    break;
                case Y:
                    vecAxis = relative ? transform.up : Vector3.up;
                    break;
                case Z:
                    vecAxis = relative ? transform.forward : Vector3.forward;
                    break;
            }

            if (invert) { vecAxis *= -1; }
            transform.Translate(vecAxis * speed * Time.deltaTime);
        }

        public void Hurt(IDamageable victim)
        {
            victim.GetHurt(this);
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.TryGetComponent(out IDamageable damageable))
            {
                // The global reaction runs first, then damage is applied, then the fail sound
                // plays.
                OnTouched?.Invoke();
                Hurt(damageable);
                FModHandler.Play("event:/MiniGameFlappy/Fail");
            }
        }

        public void SetSpeed(float factor)
        {
            Debug.Log("Caldabex set speed");

            if (canMove)
            {
                // A start speed of 2, factor 6 and progressionFactor 3 give 2 + 6/3 = 4. A
                // progressionFactor of 0 makes the speed infinite or NaN.
                this.speed = startSpeed + factor / progressionFactor;
            }
        }
    }
}
