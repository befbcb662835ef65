/*
 * Changes the sorting order of the first SpriteRenderer and the first Canvas found under any
 * collider with the configured tag. They get onEnterLayer when the collider enters this trigger
 * and onExitLayer when it leaves.
 */
using Attributes;
using UnityEngine;

public class LayerSwapper : MonoBehaviour
{
    [Title("Information")]
    [SerializeField] private int onEnterLayer;
    [Title("Information")]
    [SerializeField] private int onExitLayer;
    [SerializeField] private string compareTag;

    private void OnTriggerEnter(Collider other)
    {
        var toBeSwap = other.gameObject;

        if (toBeSwap.CompareTag(compareTag))
        {
            // GetComponentInChildren also checks the object itself and returns only the first
            // match, so any other sprites or canvases keep their order.
            var sprite = toBeSwap.GetComponentInChildren<SpriteRenderer>();
            if (sprite != null) sprite.sortingOrder = onEnterLayer;

            var canvas = toBeSwap.GetComponentInChildren<Canvas>();
            if (canvas != null) canvas.sortingOrder = onEnterLayer;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var toBeSwap = other.gameObject;

        if (toBeSwap.CompareTag(compareTag))
        {
            // Logs the exit order on every tagged exit.
            Debug.Log(onExitLayer);
            var sprite = toBeSwap.GetComponentInChildren<SpriteRenderer>();
            if (sprite != null) sprite.sortingOrder = onExitLayer;

            var canvas = toBeSwap.GetComponentInChildren<Canvas>();
            if (canvas != null) canvas.sortingOrder = onExitLayer;
        }
    }
}
