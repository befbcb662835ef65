// Stand-in for TMPro.TMP_InputField (TextMesh Pro input field).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Editable text: setting text raises onValueChanged when it changes; onSubmit is raised by a submit.</summary>
    public class TMP_InputField : Selectable
    {
        /// <summary>Event raised with the submitted text.</summary>
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        /// <summary>Event raised with the changed text.</summary>
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = "";
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (v == m_Text)
                {
                    return;
                }
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}
