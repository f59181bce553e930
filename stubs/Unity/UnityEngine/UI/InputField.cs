// Stand-in for UnityEngine.UI.InputField: text (setting a new one fires onValueChanged), focus and
// onEndEdit. Selecting or clicking the field focuses it; losing the selection, disabling it or the
// Return key (one-line fields) ends the edit, which fires onEndEdit. Characters are not validated
// against contentType. The stand-in player types with TypeText(text).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] ContentType m_ContentType;
        [SerializeField] LineType m_LineType;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        bool m_HasFocus;

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
        public bool isFocused { get { return m_HasFocus; } }

        public string text { get { return m_Text; } set { SetText(value); } }

        void SetText(string value)
        {
            if (m_Text == value) return;
            value = (value ?? "").Replace("\0", "");
            if (m_LineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            m_Text = value;
            m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>
        /// Stand-in only: clicks the field and types the text in place of what it held (one
        /// onValueChanged); the field keeps the focus until the selection moves or Return is pressed.
        /// False when the field takes no input.
        /// </summary>
        public bool TypeText(string value)
        {
            if (!PressedByPointer()) return false;
            ActivateInputField();
            text = value;
            return true;
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_HasFocus = true;
        }

        public void DeactivateInputField()
        {
            if (!m_HasFocus) return;
            m_HasFocus = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        /// <summary>Return ends the edit of a focused field that is not a multi-line one.</summary>
        protected virtual void LateUpdate()
        {
            if (m_HasFocus && m_LineType != LineType.MultiLineNewline && Input.GetKeyDown(KeyCode.Return))
                DeactivateInputField();
        }
    }
}
