/*
 * Keeps the last object tagged "Block" whose 2D collider entered this trigger; nothing here clears
 * it afterwards.
 */
using UnityEngine;

public class IdentifierBlock : MonoBehaviour
{
    GameObject currentBlock;
    public GameObject CurrentBlock { get => currentBlock; set => currentBlock = value; }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Block")
        {
            currentBlock = other.gameObject;
        }
    }
}
