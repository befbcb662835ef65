using Attributes;
using UnityEngine;

/// <summary>
/// Runs in edit mode too, so a changed sort order shows in the scene view without entering play.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class OrderInLayer : MonoBehaviour
{
    [Title("Information")]
    [SerializeField]
    int orderInLayer;

    Renderer r;

    // Start is called before the first frame update
    void Start()
    {
        r = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Reapplied every frame, so the serialized value wins over any other code that sets
        // sortingOrder.
        r.sortingOrder = orderInLayer;
    }
}
