// Stand-in for UnityEngine.UI.Selectable, the base of the interactive widgets: interactable (with
// the CanvasGroups above it, as in Unity), selection through the EventSystem, and Tab order. There is
// no layout, so FindSelectableOnDown/Up follow the order of the scene's hierarchy in place of
// Unity's positions: the next (or previous) active, interactable Selectable under the same root.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Transition m_Transition = Transition.ColorTint;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }

        /// <summary>Interactable and not turned off by a CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }

        public Selectable FindSelectableOnDown() { return Neighbour(1); }
        public Selectable FindSelectableOnUp() { return Neighbour(-1); }

        Selectable Neighbour(int step)
        {
            var root = transform.root;
            List<Selectable> order = Engine.SceneObjects()
                .Where(g => g.activeInHierarchy && g.transform.root == root)
                .SelectMany(g => g.GetComponents<Selectable>())
                .Where(s => s == this || s.IsActive() && s.IsInteractable()).ToList();
            int at = order.IndexOf(this);
            if (at < 0) return null;
            int i = at + step;
            return i >= 0 && i < order.Count && order[i] != this ? order[i] : null;
        }

        /// <summary>A pointer press selects the widget, as Unity's Selectable.OnPointerDown does.</summary>
        protected bool PressedByPointer()
        {
            if (!IsActive() || !IsInteractable()) return false;
            var es = EventSystem.current;
            if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject, new PointerEventData(es));
            return true;
        }
    }
}
