/*
 * Pickup that starts the entering taxi's short speed boost, then deactivates itself so it cannot
 * fire again until reactivated.
 */
using UnityEngine;

namespace Conduction
{
    public class SpeedPowerUp : TagColliderTriggerer
    {
        protected override void TriggerEnter(Collider other)
        {
            other.GetComponent<TaxiManager>().TriggerAcceleration();

            gameObject.SetActive(false);
        }

        protected override void TriggerExit(Collider other)
        {
        }
    }
}
