// Stand-in for UnityEngine.EventSystems: EventSystem (the selected object), the event data and the
// handler interfaces the widgets answer. The stand-in player's clicks and typing go through the
// widgets' own methods (Button.Click, Toggle.Click, ...), which select as a pointer press does.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        /// <summary>
        /// The scene's EventSystem. In Unity the scene holds one; when the stand-in scene has none,
        /// one is made on first use.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                    s_Current = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem", typeof(EventSystem)).GetComponent<EventSystem>();
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (s_Current == null) s_Current = this;
        }

        protected override void OnDisable()
        {
            if (s_Current == this) s_Current = null;
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        /// <summary>Sends OnDeselect to the old selection and OnSelect to the new one, as Unity does.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected == m_CurrentSelected) { m_SelectionGuard = false; return; }
            if (m_CurrentSelected != null)
                foreach (var h in m_CurrentSelected.GetComponents<IDeselectHandler>().ToList()) h.OnDeselect(pointer);
            m_CurrentSelected = selected;
            if (m_CurrentSelected != null)
                foreach (var h in m_CurrentSelected.GetComponents<ISelectHandler>().ToList()) h.OnSelect(pointer);
            m_SelectionGuard = false;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { button = InputButton.Left; }
        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
