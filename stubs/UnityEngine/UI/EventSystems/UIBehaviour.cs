// Stand-in for UnityEngine.EventSystems.UIBehaviour (base of the engine's UI components).
namespace UnityEngine.EventSystems
{
    /// <summary>Base class of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
