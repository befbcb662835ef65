// Stand-in for UnityEngine.ICanvasRaycastFilter (engine UI raycast filter).
namespace UnityEngine
{
    /// <summary>
    /// A component that decides whether a UI raycast at a screen point hits its object.
    /// </summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
