// Stand-in for Unity Analytics (UnityEngine.Analytics): a custom event is printed with Debug.Log,
// its name and its data, instead of being sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Debug.Log("[Analytics] " + customEventName);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (eventData == null || eventData.Count == 0) return CustomEvent(customEventName);
            Debug.Log("[Analytics] " + customEventName + " {" +
                string.Join(", ", eventData.Select(kv => kv.Key + ": " + (kv.Value == null ? "null" : kv.Value.ToString()))) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
