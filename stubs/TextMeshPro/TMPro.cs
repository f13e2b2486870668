// Stand-in for TextMeshPro (TMPro): a text graphic and an input field that validates each typed
// character, keeps one caret index into its text and is focused while it is the selected object.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField] private string m_text = "";
        public string text { get => m_text; set => m_text = value ?? ""; }
    }

    /// <summary>Selects all its text when it gets the focus, so typing then replaces it.</summary>
    public class TMP_InputField : Selectable, ISelectHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] private TextMeshProUGUI m_TextComponent;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private string m_Text = "";
        private int position;
        private bool allSelected;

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

        public void OnSelect(BaseEventData eventData)
        {
            allSelected = true;
            position = m_Text.Length;
        }

        public bool isFocused => EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;

        public int caretPosition { get => position; set => position = Math.Clamp(value, 0, m_Text.Length); }
        public int stringPosition { get => position; set => position = Math.Clamp(value, 0, m_Text.Length); }

        /// <summary>A typed character, through onValidateInput, goes in at the caret.</summary>
        public void Type(char c)
        {
            if (onValidateInput != null) c = onValidateInput(m_Text, position, c);
            if (c == '\0') return;
            if (allSelected) m_Text = "";
            allSelected = false;
            int at = Math.Min(position, m_Text.Length);
            text = m_Text.Insert(at, c.ToString());
            position = at + 1;
        }
    }
}
