// Stand-in for UnityEngine.EventSystems.BaseEventData, PointerEventData and RaycastResult (engine UI event data).
namespace UnityEngine.EventSystems
{
    /// <summary>Data of a UI event.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>Data of a pointer event: where the pointer is and how far it moved since the last event.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    /// <summary>One UI object found under a screen point.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject;

        internal int sortingOrder;
        internal int depth;
    }
}
