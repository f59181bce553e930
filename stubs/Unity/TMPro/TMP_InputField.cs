// Stand-in for TMPro.TMP_InputField: the UI input field of this stand-in (text, onValueChanged, focus,
// onEndEdit) with onSubmit: the Return key on a one-line field submits (onSubmit, then onEndEdit).
// The stand-in player types with TypeText(text).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : InputField
    {
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        public SubmitEvent onSubmit { get { return m_OnSubmit; } set { m_OnSubmit = value; } }

        protected override void LateUpdate()
        {
            if (isFocused && lineType != LineType.MultiLineNewline && Input.GetKeyDown(KeyCode.Return))
                m_OnSubmit.Invoke(text);
            base.LateUpdate();
        }
    }
}
