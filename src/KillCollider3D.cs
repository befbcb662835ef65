/*
 * Makes its box collider a trigger and deactivates every object that enters, whatever its tag.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class KillCollider3D : MonoBehaviour
{
    void Awake()
    {
        GetComponent<BoxCollider>().isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        other.gameObject.SetActive(false);
    }

}
