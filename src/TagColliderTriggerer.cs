/*
 * Filters 3D trigger enter and exit events by a configured tag and forwards only matching
 * colliders to the subclass's TriggerEnter and TriggerExit.
 */
using UnityEngine;

public abstract class TagColliderTriggerer : MonoBehaviour
{
    [SerializeField] private string triggererTag;

    protected abstract void TriggerEnter(Collider other);
    protected abstract void TriggerExit(Collider other);

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(triggererTag))
        {
            TriggerEnter(other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(triggererTag))
        {
            TriggerExit(other);
        }
    }
}
