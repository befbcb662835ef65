// Stand-in for Joystick (Joystick Pack): on-screen stick whose input comes from pointer events.
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen stick. A press or drag sets the input from the pointer's offset to the center of
/// the background rect, divided by its half size and clamped to length 1; release zeroes it.
/// </summary>
public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [SerializeField] private float handleRange = 1f;
    [SerializeField] private float deadZone = 0f;
    [SerializeField] protected RectTransform background = null;
    [SerializeField] private RectTransform handle = null;

    private Vector2 input = Vector2.zero;

    public float Horizontal => input.x;

    public float Vertical => input.y;

    public Vector2 Direction => new Vector2(Horizontal, Vertical);

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransform area = background != null ? background : transform as RectTransform;
        if (area == null)
        {
            return;
        }
        Vector2 center = area.position;
        Vector2 radius = area.sizeDelta / 2f;
        Vector2 offset = eventData.position - center;
        Vector2 value = new Vector2(radius.x != 0f ? offset.x / radius.x : 0f, radius.y != 0f ? offset.y / radius.y : 0f);
        if (value.magnitude < deadZone)
        {
            value = Vector2.zero;
        }
        else if (value.magnitude > 1f)
        {
            value = value.normalized;
        }
        SetInput(value, radius);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        SetInput(Vector2.zero, Vector2.zero);
    }

    /// <summary>Stand-in only: sets the stick's input directly, as a drag to that point would.</summary>
    public void StandInSetInput(Vector2 value)
    {
        RectTransform area = background != null ? background : transform as RectTransform;
        SetInput(value, area != null ? area.sizeDelta / 2f : Vector2.zero);
    }

    private void SetInput(Vector2 value, Vector2 radius)
    {
        input = value;
        if (handle != null)
        {
            handle.anchoredPosition = new Vector2(value.x * radius.x, value.y * radius.y) * handleRange;
        }
    }
}
