// Stand-in for UnityEngine.UI.Slider: value kept within minValue..maxValue;
// setting it to a new value fires onValueChanged. The stand-in player drags it with Slide(value).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        [SerializeField] UnityEvent m_OnEndDrag = new UnityEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>
        /// Stand-in only: the release of a drag, which in Unity an EventTrigger (EndDrag) on the
        /// slider reports. Views wire it as {"onEndDrag": "Method"}; Slide fires it.
        /// </summary>
        public UnityEvent onEndDrag { get { return m_OnEndDrag; } set { m_OnEndDrag = value; } }

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }

        public virtual float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }
        public void SetValueWithoutNotify(float input) { Set(input, false); }

        /// <summary>
        /// Stand-in only: a mouse drag of the handle to the given value, then its release. False when
        /// the slider takes no input.
        /// </summary>
        public bool Slide(float to)
        {
            if (!PressedByPointer()) return false;
            value = to;
            m_OnEndDrag.Invoke();
            return true;
        }

        float ClampValue(float input)
        {
            return Mathf.Clamp(input, m_MinValue, m_MaxValue);
        }

        void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }
    }
}
