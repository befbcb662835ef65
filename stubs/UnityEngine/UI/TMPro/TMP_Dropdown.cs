// Stand-in for TMPro.TMP_Dropdown (TextMesh Pro dropdown).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A list of options and the index of the chosen one (-1: none). Setting value clamps it to the options and raises
    /// onValueChanged when it changes. The shown caption is not drawn, so RefreshShownValue does nothing.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        /// <summary>One option.</summary>
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public string text { get => m_Text; set => m_Text = value; }
        }

        /// <summary>Event raised with the new index.</summary>
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int value
        {
            get => m_Value;
            set
            {
                if (m_Options.Count == 0)
                {
                    return;
                }
                int v = Mathf.Clamp(value, -1, m_Options.Count - 1);
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                m_Options.Add(new OptionData { text = option });
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void RefreshShownValue()
        {
        }
    }
}
