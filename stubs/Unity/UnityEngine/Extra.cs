// Stand-in for core UnityEngine members that the scripts use and the other core files do not hold:
// TextEditor (Unity's IMGUI text editor, which the scripts use only to reach the clipboard) and
// GUIUtility.systemCopyBuffer (the clipboard: kept in memory, and printed when set).
using System;

namespace UnityEngine
{
    public class TextEditor
    {
        bool selectedAll;
        public string text { get; set; } = "";
        public void SelectAll() { selectedAll = true; }
        public void Copy() { if (selectedAll) GUIUtility.systemCopyBuffer = text; }
    }

    public class GUIUtility
    {
        static string copyBuffer = "";
        public static string systemCopyBuffer
        {
            get { return copyBuffer; }
            set { copyBuffer = value ?? ""; Console.WriteLine("[Clipboard] " + copyBuffer); }
        }
    }
}
