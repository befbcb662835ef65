/*
 * Toggles the row's first child, its selection marker, on each pointer press, and calls onSelect
 * only when the marker has just turned on, so the owner can clear the other rows.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FriendOption : MonoBehaviour, IPointerDownHandler
{
    private RectTransform rectTransform;
    public System.Action onSelect;
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        rectTransform.GetChild(0).gameObject.SetActive(!rectTransform.GetChild(0).gameObject.activeSelf);
        if (rectTransform.GetChild(0).gameObject.activeSelf)
        {
            onSelect?.Invoke();
        }
    }
}
