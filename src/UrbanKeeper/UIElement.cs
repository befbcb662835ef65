/*
 * Forwards pointer press and release on this UI element to two static events shared by every
 * subscriber, passing no event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UrbanKeeper
{
    public class UIElement : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public static System.Action OnBtnDown;
        public static System.Action OnBtnUp;

        public void OnPointerDown(PointerEventData eventData)
        {
            OnBtnDown?.Invoke();
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            OnBtnUp?.Invoke();
        }
    }
}
