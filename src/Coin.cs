/*
 * Coin pickup: when a collider with the configured tag enters, it notifies that object's
 * TaxiManager and hides itself.
 */
using Conduction;
using UnityEngine;
using Collider = UnityEngine.Collider;

public class Coin : TagColliderTriggerer
{
    protected override void TriggerEnter(Collider other)
    {
        other.GetComponent<TaxiManager>().TriggerCoin();
        gameObject.SetActive(false);
    }

    protected override void TriggerExit(Collider other)
    {
        
    }
}
