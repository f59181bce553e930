using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's own is internal to its UI library; this is the same helper for the scripts' widgets.
    /// </summary>
    internal static class SetPropertyUtility
    {
        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
            {
                return false;
            }
            currentValue = newValue;
            return true;
        }
    }
}
