using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class EyeSetter : MonoBehaviour
{
    [Tooltip("Sprite Sheet width")]
    public int width;
    [Tooltip("Sprite Sheet height")]
    public int height;

    /// <summary>
    /// This will be used to determine which eye
    /// animation it should play
    /// </summary>
    public (int, int) _CurrentIndex { get; set; }
    Renderer rend;

    /// <summary>
    /// MaterialPropertyBlock is a way to change shader atributtes
    /// of certain material dynamically.
    /// </summary>
    MaterialPropertyBlock matblock;

    private void Awake()
    {
        rend = GetComponent<Renderer>();
        matblock = new MaterialPropertyBlock();
    }

    /// <summary>
    /// This method sets new uv position to the eye clamping it
    /// to the maximum coordinates possible
    /// </summary>
    public void SetExpresionByIndex((int x, int y) coordinate)
    {
        // Clamp expression
        coordinate.x = Mathf.Clamp(coordinate.x, 0, width);
        coordinate.y = Mathf.Clamp(coordinate.y, 0, height);

        // Gets shader property value
        rend.GetPropertyBlock(matblock);

        // Set new X and Y and update the value
        matblock.SetFloat("_OffX", coordinate.x);
        matblock.SetFloat("_OffY", coordinate.y);
        // Material index 0 only, so other materials on the renderer are not offset.
        rend.SetPropertyBlock(matblock, 0);

        // Start or update current index
        _CurrentIndex = coordinate;
    }

    /// <summary>
    /// This method returns the eye to the index (0,0)
    /// </summary>
    public void ResetEyes()
    {
        rend.GetPropertyBlock(matblock);

        matblock.SetFloat("_OffX", 0);
        matblock.SetFloat("_OffY", 0);

        rend.SetPropertyBlock(matblock, 0);
    }
}
