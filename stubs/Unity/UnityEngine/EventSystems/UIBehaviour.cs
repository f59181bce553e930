// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI widgets, a MonoBehaviour
// whose Unity messages are protected virtual methods that the widgets override.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        /// <summary>Never sent here: nothing is laid out.</summary>
        protected virtual void OnRectTransformDimensionsChange() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
