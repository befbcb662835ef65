/*
 * Picks a random sprite from the set each time the object is enabled.
 */
using UnityEngine;

namespace Tubing
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class MatrixObstacle : MonoBehaviour
    {
        [SerializeField] Sprite[] sprites;
        private void OnEnable()
        {
            GetComponent<SpriteRenderer>().sprite = sprites[Random.Range(0, sprites.Length)];
        }
    }
}
