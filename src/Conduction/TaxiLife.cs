/*
 * Counts the hits a taxi can take, two in all, and turns collisions into events. An object crash
 * spends a hit and raises OnDying on the second. An oil crash raises OnOilCrash and fires "Fly" on
 * the given animator.
 */
using System;
using UnityEngine;

namespace Conduction
{
    public class TaxiLife : MonoBehaviour
    {
        private const int MAX_HITS_TO_DIE = 2;

        private int hitsToDie;

        public Action OnObjectCrash;
        public Action OnOilCrash;

        public Action OnDying;

        public int PhitsToDie => hitsToDie;
        public int PmaxHitsToDie => MAX_HITS_TO_DIE;

        #region Unity Callbacks

        private void Awake()
        {
            hitsToDie = MAX_HITS_TO_DIE;
        }
        #endregion

        public void GetHurt(Collider other)
        {
            OnObjectCrash?.Invoke();

            // Disabling the hit collider keeps one obstacle from counting twice.
            other.enabled = false;
            hitsToDie--;

            if (hitsToDie <= 0)
            {
                OnDying?.Invoke();
            }
        }

        public void CrashOil(Animator anim)
        {
            OnOilCrash?.Invoke();

            anim.enabled = true;
            anim.SetTrigger("Fly");
        }
    }
}
