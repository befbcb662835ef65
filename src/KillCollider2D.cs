/*
 * Makes its box collider a trigger and deactivates, without destroying, any object carrying
 * killTag that enters it.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class KillCollider2D : MonoBehaviour
{
    [SerializeField] private string killTag;
    private void Awake()
    {
        GetComponent<BoxCollider2D>().isTrigger = true;
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag(killTag))
        {
            collision.gameObject.SetActive(false);
        }
    }
}
