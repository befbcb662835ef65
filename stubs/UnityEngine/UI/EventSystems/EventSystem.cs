// Stand-in for UnityEngine.EventSystems.EventSystem and StandaloneInputModule (engine UI input hub).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Keeps the selected UI object and finds UI objects under a screen point. <see cref="current"/> always
    /// exists: if no event system is enabled, one is made on a new "EventSystem" object.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = FindObjectOfType<EventSystem>();
                    if (s_Current == null)
                    {
                        s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                    }
                }
                return s_Current;
            }
            set => s_Current = value;
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        /// <summary>Asks every enabled GraphicRaycaster, then orders all hits front to back.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (UI.GraphicRaycaster raycaster in FindObjectsOfType<UI.GraphicRaycaster>())
            {
                if (raycaster.isActiveAndEnabled)
                {
                    raycaster.Raycast(eventData, raycastResults);
                }
            }
            raycastResults.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
        }

        protected virtual void OnEnable()
        {
            s_Current = this;
        }

        protected virtual void OnDisable()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
        }
    }

    /// <summary>Input module of the event system; input is given by the host, so it holds nothing.</summary>
    public class StandaloneInputModule : UIBehaviour
    {
    }
}
