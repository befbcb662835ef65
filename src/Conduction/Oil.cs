/*
 * Oil slick trigger: on entry it plays its sound, starts the child Animator's "Fly" trigger and
 * tells the entering taxi it hit oil, which slows the taxi down.
 */
using UnityEngine;

namespace Conduction
{
    public class Oil : TagColliderTriggerer
    {
        private Animator animator;
        private AudioSource audio;

        private void Awake()
        {
            animator = GetComponentInChildren<Animator>();
            audio = GetComponentInChildren<AudioSource>();
        }

        protected override void TriggerEnter(Collider other)
        {
            // The whole reaction, including the taxi slowdown, is skipped unless
            // Loading._IsConductionScene is true.
            var isTimeToMakeSound = (Loading._IsConductionScene == true);
            if (isTimeToMakeSound)
            {
                audio.Play();
                animator.enabled = true;
                animator.SetTrigger("Fly");
                other.GetComponent<TaxiManager>().TriggerOil();
            }
        }

        protected override void TriggerExit(Collider other)
        {
        }
    }
}
