using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Photon.Chat.UtilityScripts
{
    /// <summary>
    /// Simple helper script for text buttons. It lets you define a 'hover' color for your texts.
    /// It can also be a selectable, to make it compatible with old UI without transitions.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TextButtonTransition : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Color NormalColor = Color.white;
        public Color HoverColor = Color.black;

        private Text _text;

        public Selectable Selectable;


        public void Awake()
        {
            // RequireComponent guarantees the Text exists, and Awake runs before OnEnable, so
            // _text is set there.
            _text = GetComponent<Text>();
        }

        public void OnEnable()
        {
            // Resetting on enable and on disable keeps the hover colour from lingering when the
            // object is toggled under the pointer.
            _text.color = NormalColor;
        }

        public void OnDisable()
        {
            _text.color = NormalColor;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // With no Selectable the colour always follows the pointer; otherwise only while it is
            // interactable.
            if (Selectable == null || this.Selectable.IsInteractable())
            {
                _text.color = HoverColor;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (Selectable == null || this.Selectable.IsInteractable())
            {
                _text.color = NormalColor;
            }
        }
    }
}
