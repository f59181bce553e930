// Stand-in for UnityEngine.UI's layout interfaces, LayoutRebuilder and LayoutUtility, and for
// UnityEngine.DrivenRectTransformTracker: nothing is laid out here, so a rebuild request does
// nothing and sizes read as 0.
namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController { }

    public class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) { return 0f; }
        public static float GetPreferredSize(RectTransform rect, int axis) { return 0f; }
    }
}

namespace UnityEngine
{
    [System.Flags]
    public enum DrivenTransformProperties
    {
        None = 0, AnchoredPositionX = 2, AnchoredPositionY = 4, AnchorMinX = 16, AnchorMinY = 32,
        AnchorMaxX = 64, AnchorMaxY = 128, SizeDeltaX = 256, SizeDeltaY = 512, PivotX = 1024, PivotY = 2048
    }

    /// <summary>Marks RectTransform values as driven by a layout component, for the editor; a no-op here.</summary>
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }
}
