/*
 * Controls the bird of the Flappy minigame: taps make it jump, its tilt follows vertical speed,
 * passing an Obstacle trigger adds score, and damage costs lives. A new bird starts with a random
 * colour, no gravity and its collider off. Its first tap goes to the UI's first-move check, and
 * FirstInputDetected then resumes the game, enables jumping and gravity after 0.3 s, and the
 * collider 0.3 s after that. Losing a life spawns a copy of the bird that registers itself with
 * the manager, while the hurt one hides after 3 s.
 */
using System;
using Attributes;
using UnityEngine;

namespace Flappy
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class FBPlayer : MonoBehaviour, IDamageable, IFirstInputDetector
    {
        private const float GAME_GRAVITY_SCALE = 4f;
        private const float DIE_VFX_ALPHA = .3f;

        #region General
        [SerializeField] private Transform upReference;
        #endregion

        #region Motion
        [Title("Motion")]
        [SerializeField] private float rotationAngles;
        #endregion

        #region PlayerStats
        [Title("PlayerStats")]
        [SerializeField] private float jumpForce = 1f;
        [SerializeField] private int baseLife = 1;
        /// <summary>
        /// Static so the count is shared by every bird copy; each copy's Start reloads it from the
        /// UI's lives count.
        /// </summary>
        public static int _Life { get; set; }
        #endregion

        #region Status

        private bool isDead = false;
        private bool canJump = false;

        #endregion

        #region References
        private Rigidbody2D rb2d;
        #endregion

        public Action OnGetingHurt;

        #region Properties
        public float _GravityScale { set => rb2d.gravityScale = value; }
        public Color _Color
        {
            set => GetComponent<SpriteRenderer>().color = value;
            get => GetComponent<SpriteRenderer>().color;
        }
        #endregion
        #region EventHandlers
        private void Awake()
        {
            SetUp();
        }

        private void SetUp()
        {
            _Color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
            isDead = false;
            canJump = false;
            rb2d = GetComponent<Rigidbody2D>();
            GetComponent<Collider2D>().enabled = false;
            _GravityScale = 0f;

            FBGameManager._Instance.SubscribePlayer(this);
        }
        private void Start()
        {
            _Life = FBGameManager._Instance._LifesCount;
        }
        private void Update()
        {
            // Parsed as (softPaused && canJump) || isDead, so while the game waits paused for the
            // first move, taps still reach the first-move check.
            if (PauseGameManager.Instance.softPaused && canJump || isDead)
                return;

            if (Input.GetMouseButtonDown(0))
            {
                if (canJump)
                {
                    Jump();
                }
                else
                {
                    PauseableMinigameUIManager.OnVerifyingFirstMove?.Invoke(this);
                }
            }
        }

        private void FixedUpdate()
        {
            SolveRotation();
        }
        #endregion

        #region Fliying
        private void SolveRotation()
        {
            // The tilt is three times the vertical speed, clamped to ±20 degrees: falling at 10
            // gives -30, which is clamped to -20.
            transform.localEulerAngles = new Vector3(0, 0, Mathf.Clamp(rb2d.velocity.y * 3f, -20, 20));
        }
        private void Jump()
        {
            FModHandler.Play("event:/MiniGameFlappy/Tap");
            // Clearing velocity first makes every jump rise the same amount, however fast the bird
            // was falling.
            rb2d.velocity = Vector3.zero;
            rb2d.AddForce(upReference.up * jumpForce, ForceMode2D.Impulse);
        }
        public void FirstInputDetected()
        { 
            PauseGameManager.Instance.Resume(PauseReason.PausedByUser);
            Invoke("InputDelay", DIE_VFX_ALPHA);
        }
        private void InputDelay()
        {
            canJump = true;
            _GravityScale = GAME_GRAVITY_SCALE;
            Invoke("ColliderDelay", DIE_VFX_ALPHA);
        }
        private void ColliderDelay() => GetComponent<Collider2D>().enabled = true;
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Obstacle"))
            {
                FBGameManager._Instance._Score++;
                FModHandler.Play("event:/MiniGameFlappy/Counter");
            }
        }
        #endregion

        #region Damaging Methods
        public void GetHurt(IDamager Instigator)
        {
            if (!isDead)
            {
                // Damage is truncated to int, so 1.7 removes one life.
                _Life -= (int)Instigator.damage;
                FBGameManager._Instance.UserDied();
                // Die(false) runs on every hit and may spawn a replacement; Die(true) ends the
                // game only once lives reach 0.
                Die(false);

                if (_Life <= 0)
                {
                    isDead = true;
                    Die(true);
                    _Life = 0;
                }
            }
        }

        public void Die(bool gameOver)
        {
            // Invoke finds the parameterless Die by name, which deactivates this bird after 3 s.
            Invoke("Die", 3f);
            GetComponent<Collider2D>().enabled = false;
            ParticleSystem ps = GetComponentInChildren<ParticleSystem>();
            var main = ps.main;
            // The particles take the bird's colour at alpha 0.3.
            main.startColor = new Color(_Color.r, _Color.g, _Color.b, DIE_VFX_ALPHA);
            ps.Play();
            if (gameOver) {
                FModHandler.SetEventParam("event:/MUSICAS/MusicaFlappy", "Resultado", 2);
                FBGameManager._Instance.Lose();
            }
            else
            {
                if (FBGameManager._Instance._LifesCount > 0)
                {
                    canJump = false;
                    // The copy starts at the same x with y and z at 0, and its Awake gives it a
                    // new colour and subscribes it to the manager.
                    Instantiate(this.gameObject).transform.position = Vector3.right * this.transform.position.x;

                    OnGetingHurt?.Invoke();
                }
            }
        }
        public void Die()
        {
            gameObject.SetActive(false);
        }

        #endregion
    }
}
