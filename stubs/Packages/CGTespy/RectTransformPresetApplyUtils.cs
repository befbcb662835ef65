// Stand-in for CGTespy.UI.RectTransformPresetApplyUtils (RectTransform preset utility): sets pivot and anchors.
using UnityEngine;

namespace CGTespy.UI
{
    /// <summary>Applies pivot and anchor values to a RectTransform.</summary>
    public static class RectTransformPresetApplyUtils
    {
        public static void SetPivot(RectTransform rectTransform, Vector2 pivot)
        {
            rectTransform.pivot = pivot;
        }

        public static void SetAnchors(RectTransform rectTransform, Vector2 anchorMin, Vector2 anchorMax)
        {
            rectTransform.anchorMin = anchorMin;
            rectTransform.anchorMax = anchorMax;
        }
    }
}
