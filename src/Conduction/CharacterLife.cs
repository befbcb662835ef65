/*
 * Tracks the character's single life and reacts to trigger hits. An "Obstacle" raises
 * OnDamageRecibe, which Character handles with its damage window, then either spends the life
 * after 0.8 s or, with none left, disables Character and raises OnLose(true). A "Barrier" raises
 * OnOilCrash and triggers "Fly" on the barrier's Animator.
 */
using System.Collections;
using System;
using UnityEngine;
using Cinemachine;

namespace Conduction
{
    public class CharacterLife : MonoBehaviour
    {
        [Attributes.Title("Camera")]
        [SerializeField]
        private CinemachineVirtualCamera vCamera;

        Character character;

        private int lifes;
        public int Plifes => lifes;

        public event Action OnDamageRecibe;
        public event Action OnOilCrash;

        public event Action<bool> OnLose;

        private Vector3 tmpPosGeneral;
        public Vector3 TmpPosGeneral
        {
            get
            {
                return tmpPosGeneral;
            }
            set
            {
                tmpPosGeneral = value;
            }
        }

        private bool Lose;
        private bool firstDamage;

        #region Unity Callbacks

        private void Awake()
        {
            SetUp();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "Obstacle")
            {
                OnDamageRecibe?.Invoke();

                // The life is only spent after 0.8 s, so a second obstacle within that time still
                // finds a life; disabling this obstacle's collider stops it from triggering again.
                if (lifes >= 1)
                {
                    StartCoroutine(PlayerRecibeDamage());
                    other.gameObject.GetComponent<Collider>().enabled = false;
                }
                else if (lifes < 1)
                {
                    StartCoroutine(PlayerDied());
                }
            }
            else if (other.CompareTag("Barrier"))
            {
                OnOilCrash?.Invoke();
                Animator crashAnim = other.GetComponent<Animator>();
                crashAnim.enabled = true;
                crashAnim.SetTrigger("Fly");
            }
        }
        #endregion Unity Callbacks

        private void SetUp()
        {
            character = gameObject.GetComponent<Character>();

            lifes = 1;
            Lose = false;
        }

        private IEnumerator PlayerRecibeDamage()
        {
            CinemachineBasicMultiChannelPerlin multiChannel = vCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

            yield return new WaitForSeconds(0.5f);

            yield return new WaitForSeconds(0.3f);

            lifes--;
            firstDamage = true;
        }

        private IEnumerator PlayerDied()
        {
            // Disabling Character stops its Update and runs its OnDisable reset.
            character.enabled = false;
            gameObject.GetComponent<Character>().enabled = false;

            EndGame();

            yield return new WaitForSeconds(0.5f);

            yield return new WaitForSeconds(0.3f);
        }

        public void EndGame()
        {
            // SetUp restores lifes to 1 before OnLose is raised, so listeners already see the
            // reset count.
            SetUp();

            OnLose?.Invoke(true);
        }
    }
}
