/*
 * Crash trigger: when a tagged collider enters, it passes this obstacle's own collider to the
 * entering object's TaxiManager, which stops, hurts and pushes back the taxi.
 */
using UnityEngine;

namespace Conduction
{
    public class Obstacle : TagColliderTriggerer
    {
        private Collider collider;

        private void Awake()
        {
            collider = GetComponent<Collider>();
        }

        private void OnEnable()
        {
            // The collider is turned back on at each activation, so it can be hit again after
            // being switched off during an earlier use.
            if (collider.enabled == false)
                collider.enabled = true;
        }

        protected override void TriggerEnter(Collider other)
        {
            other.GetComponent<TaxiManager>().TriggerObstacle(this.collider);
        }

        protected override void TriggerExit(Collider other)
        {
        }
    }
}
