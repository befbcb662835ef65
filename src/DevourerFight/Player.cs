/*
 * Drives the player in the devourer fight. Figures recognized by the shared detector are queued
 * and start attack animations. When the attack animation calls back, each queued figure hurts the
 * registered devourers of its faction. Hits from devourers shake the camera, play hurt animations,
 * may cost coins and lower health, and the fight is lost at zero or below. Health starts at
 * hitHealth, and Reset restores it.
 */
using System.Collections.Generic;
using UnityEngine;
using CatFigures;
using FMODUnity;
using Cinemachine;
using City;

namespace DevourerFight
{
    public class Player : MonoBehaviour, IDamager, IDamageable
    {
        #region Instanced vars

        private FigureDetector detector;

        private Money money;

        public float damage{get; set;}
        public IntUEvent onHealthChanged;
        public IntUEvent onHealthReset;

        [field: SerializeField]
        private int currentHealth{get;set;}
        [SerializeField]
        private int hitHealth = 5;
        public int _CurrentHealth {get => currentHealth; set {currentHealth = value;}}


        public Queue<Figures> attackQueue = new Queue<Figures>();

        private CinemachineImpulseSource src;

        private Animator[] anims;

        [SerializeField]
        private City.UIManager uiManager;

        #endregion

        private void Awake() 
        {
            detector = DFGameManager.Instance.Detector;
            // A none result counts as a failed drawing, so it plays a different sound and queues
            // nothing.
            detector.FigureDetected += (Figures fig) => 
            {
                if(fig != Figures.none)
                {
                    attackQueue.Enqueue(fig);
                    SetTriggers("Attack");            
                    FModHandler.Play("event:/MiniGameDevo/DibujoBueno");    
                }
                else
                {
                    FModHandler.Play("event:/MiniGameDevo/DibujoMalo");    
                }
                
            };
            
            src = GetComponent<CinemachineImpulseSource>();
            // Passing true includes inactive children, so every animator gets the same triggers.
            anims = GetComponentsInChildren<Animator>(true);

            money = Money.Pinstance;
        }

        void Start()
        {
            _CurrentHealth = hitHealth;
        }

        private void OnEnable() 
        {
            // On first activation OnEnable runs before Start, so listeners get the full hitHealth
            // before current health is set.
            onHealthReset?.Invoke(hitHealth);
        }

        private void Attack()
        {
            // This drains the whole queue, so every figure drawn before the animation event is
            // resolved in this one call.
            while(attackQueue.Count > 0)
            {
                Figures attack = attackQueue.Dequeue();

                List<Devourer> listRef = DFGameManager.Instance.RegisteredDevourers[attack];

                FModHandler.Play("event:/MiniGameDevo/DisparoLuz");

                foreach(Devourer devourer in listRef)
                {
                    // Only devourers whose faction equals the figure are hurt, even within the
                    // list fetched for that figure.
                    if(devourer.faction == attack)
                    {
                        Hurt(devourer);
                    }
                }
            }
        }

        public void Hurt(IDamageable victim)
        {
            victim.GetHurt(this);
        }

        public void GetHurt(IDamager Instigator)
        {
            Debug.Log(Instigator is Devourer);
            // Hits from any instigator other than a devourer are ignored.
            if(Instigator is Devourer)
            {
                src.GenerateImpulse();
                SetTriggers("Hurt");
                if (DFGameManager.Instance.loseCoins) {
                    VisualFXManager.Instance.PlayVFXAt("CoinDamage", transform.position + transform.up);
                    // The float damage is truncated to whole coins, so 2.7 removes 2.
                    money.Pmoney -= (int)Instigator.damage;
                    uiManager.UpdateMoneyWithoutAnimation();
                }

                Debug.Log(currentHealth);
                _CurrentHealth--;
                onHealthChanged?.Invoke(currentHealth);

                // With hitHealth 5, the fifth devourer hit brings health to 0 and calls Lose.
                if(currentHealth <= 0)
                {
                    DFGameManager.Instance.Lose();
                }
            }
        }

        private void SetTriggers(string name)
        {
            foreach(Animator ani in anims)
            {
                ani.SetTrigger(name);
            }
        }

        public void Reset()
        {
            currentHealth = hitHealth;
        }
        public void Die()
        {
        }

        // Callback que recoger la animacin de ataque

        public void OnAttackPerform()
        {
            Attack();
        }
    }

}
