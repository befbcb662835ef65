/*
 * Copies the serialized sorting order onto the required Renderer whenever its values are
 * validated.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class RendererSortingOrderChanger : MonoBehaviour
{
    [SerializeField]
    private int sortingOrder;

    private Renderer rend;

    void OnValidate()
    {
        hideFlags = HideFlags.DontSave;
        rend = GetComponent<Renderer>();
        rend.sortingOrder = sortingOrder;
    }
}
