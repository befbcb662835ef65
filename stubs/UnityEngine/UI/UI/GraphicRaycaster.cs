// Stand-in for UnityEngine.UI.GraphicRaycaster (engine UI hit testing).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Finds the graphics of its canvas under a screen point: active, enabled, raycast targets whose nearest
    /// canvas is this one, not under a CanvasGroup that stops raycasts, and whose rect holds the point.
    /// Results are appended front to back (later in the hierarchy is in front).
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null)
            {
                return;
            }
            Camera cam = canvas.EventCamera();
            int order = canvas.EffectiveSortingOrder();
            Graphic[] graphics = canvas.GetComponentsInChildren<Graphic>();
            var hits = new List<RaycastResult>();
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic graphic = graphics[i];
                if (!graphic.raycastTarget || !graphic.isActiveAndEnabled || graphic.GetComponentInParent<Canvas>() != canvas)
                {
                    continue;
                }
                if (BlockedByGroup(graphic) || !RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, cam))
                {
                    continue;
                }
                hits.Add(new RaycastResult { gameObject = graphic.gameObject, sortingOrder = order, depth = i });
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            resultAppendList.AddRange(hits);
        }

        private static bool BlockedByGroup(Graphic graphic)
        {
            foreach (CanvasGroup group in graphic.GetComponentsInParent<CanvasGroup>())
            {
                if (group.enabled && !group.blocksRaycasts)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
