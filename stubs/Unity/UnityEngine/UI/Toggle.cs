// Stand-in for UnityEngine.UI.Toggle and ToggleGroup. Setting isOn to a new value fires
// onValueChanged; a toggle turned on in a group turns the group's others off, and the last one on in
// a group that does not allow switching off stays on. The stand-in player clicks it with Click().
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

        /// <summary>
        /// Stand-in only, for views: puts the toggle in the ToggleGroup on a child named so of the
        /// toggle's parent, made on first use, so that sibling toggles of a view share one group.
        /// </summary>
        public string groupName
        {
            get { return m_Group == null ? null : m_Group.name; }
            set
            {
                var holder = transform.parent;
                if (string.IsNullOrEmpty(value) || holder == null) { group = null; return; }
                ToggleGroup g = null;
                foreach (Transform child in holder.children)
                    if (g == null && child.name == value) g = child.GetComponent<ToggleGroup>();
                if (g == null)
                {
                    var go = new GameObject(value, typeof(RectTransform));
                    go.transform.SetParent(holder, false);
                    g = go.AddComponent<ToggleGroup>();
                }
                group = g;
            }
        }

        /// <summary>Stand-in only: a mouse click, which flips isOn. False when it takes no clicks.</summary>
        public bool Click()
        {
            if (!PressedByPointer()) return false;
            InternalToggle();
            return true;
        }

        /// <summary>Stand-in only: clicks the toggle if it is not already as asked. False when it takes no clicks.</summary>
        public bool Click(bool on)
        {
            if (!IsActive() || !IsInteractable()) return false;
            return m_IsOn == on || Click();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) m_OnValueChanged.Invoke(m_IsOn);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        internal void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        internal void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in m_Toggles.ToList())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
    }
}
