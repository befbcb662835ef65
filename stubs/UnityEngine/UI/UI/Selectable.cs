// Stand-in for UnityEngine.UI.Selectable, Button, Toggle, Slider and Scrollbar (engine UI controls).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A control that can be interactable or not; a parent CanvasGroup can also make it not.</summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }

        /// <summary>True when interactable and no CanvasGroup above says otherwise.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
            {
                if (group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>A button whose onClick listeners are called on a click.</summary>
    public class Button : Selectable
    {
        /// <summary>Event raised by a click.</summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>
        /// Stand-in only: does what a click does. If the button is active, enabled and interactable, it becomes
        /// the event system's selected object and onClick is invoked. Returns whether it was clicked.
        /// </summary>
        public bool StandInClick()
        {
            if (!isActiveAndEnabled || !IsInteractable())
            {
                return false;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
            m_OnClick.Invoke();
            return true;
        }
    }

    /// <summary>An on/off switch; changing isOn raises onValueChanged.</summary>
    public class Toggle : Selectable
    {
        /// <summary>Event raised with the new state.</summary>
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>A value between minValue and maxValue.</summary>
    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        public float minValue { get => m_MinValue; set { m_MinValue = value; m_Value = Clamp(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; m_Value = Clamp(m_Value); } }
        public float value { get => m_Value; set => m_Value = Clamp(value); }

        private float Clamp(float v) => Mathf.Clamp(v, m_MinValue, m_MaxValue);
    }

    /// <summary>A scroll position (0..1) and handle size (0..1); changing value raises onValueChanged.</summary>
    public class Scrollbar : Selectable
    {
        /// <summary>Event raised with the new value.</summary>
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }

        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        internal void SetValueWithoutNotify(float v)
        {
            m_Value = Mathf.Clamp01(v);
        }
    }
}
