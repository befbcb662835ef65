/*
 * Every frame it sets this RectTransform's offsets to cover Screen.safeArea. It turns pixels into
 * the parent's units by the ratio of the parent's width to the screen width.
 */
using UnityEngine;

public class SafeArea : MonoBehaviour
{
    Rect lastSafeArea;
    RectTransform parentRectTransform;

    private void Start()
    {
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
    }

    private void Update()
    {
        ApplySafeArea();
    }

    void ApplySafeArea()
    {
        Rect safeArea = Screen.safeArea;
        // Example: a parent 1080 units wide on a 2160-pixel screen gives a ratio of 0.5, so a
        // 100-pixel left inset becomes a 50-unit offset.
        float ratio = parentRectTransform.rect.width / Screen.width;

        var left = safeArea.xMin * ratio;
        // Right and top insets are negative because offsetMax measures inward from the parent's
        // top-right corner.
        var right = -(Screen.width - safeArea.xMax) * ratio;
        var top = -(Screen.height - safeArea.yMax) * ratio;
        var bot = safeArea.yMin * ratio;

        RectTransform panelSafeArea = GetComponent<RectTransform>();
        panelSafeArea.offsetMin = new Vector2(left, bot);
        panelSafeArea.offsetMax = new Vector2(right, top);

        lastSafeArea = Screen.safeArea;
    }
}
