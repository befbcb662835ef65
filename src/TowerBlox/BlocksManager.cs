/*
 * On each perfect placement, destroys every child block except the last three (with 7 children,
 * indices 0 to 3), then makes the lowest surviving block static.
 */
using System.Collections;
using UnityEngine;


namespace TowerBlox
{
    public class BlocksManager : MonoBehaviour
    {
        private void Awake()
        {
            BlockFall.OnPerfect = () => EliminateBlocks();
        }

        private void EliminateBlocks()
        {
            if (gameObject.transform.childCount != 0)
            {
                for (int i = 0; i < gameObject.transform.childCount - 3; i++)
                {
                    Destroy(gameObject.transform.GetChild(i).gameObject);
                }
                StartCoroutine(ChangeRigidbodyCoroutine());
            }
        }

        private IEnumerator ChangeRigidbodyCoroutine()
        {
            // Waiting lets the deferred destroys finish first, so GetChild(0) is the oldest
            // surviving block.
            yield return new WaitForEndOfFrame();
            gameObject.transform.GetChild(0).gameObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        }
    }
}
