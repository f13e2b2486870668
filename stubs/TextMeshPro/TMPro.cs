// Stand-in for TextMeshPro (TMPro): a text graphic and an input field that validates each typed
// character and keeps one caret index into its text.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField] private string m_text = "";
        public string text { get => m_text; set => m_text = value ?? ""; }
    }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] private TextMeshProUGUI m_TextComponent;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private string m_Text = "";
        private int position;

        public TextMeshProUGUI textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public OnChangeEvent onValueChanged => m_OnValueChanged;
        public OnValidateInput onValidateInput;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                position = Math.Min(position, value.Length);
                onValueChanged.Invoke(value);
            }
        }

        public int caretPosition { get => position; set => position = Math.Clamp(value, 0, m_Text.Length); }
        public int stringPosition { get => position; set => position = Math.Clamp(value, 0, m_Text.Length); }

        /// <summary>A typed character, through onValidateInput, goes in at the caret.</summary>
        public void Type(char c)
        {
            if (onValidateInput != null) c = onValidateInput(m_Text, position, c);
            if (c == '\0') return;
            int at = position;
            text = m_Text.Insert(at, c.ToString());
            position = at + 1;
        }
    }
}
