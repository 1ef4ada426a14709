// Stand-in for Unity's UnityEngine.Analytics.Analytics: the service is not rebuilt; events are printed (engine not rebuilt; see README "Stand-ins").
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);

        /// <summary>Prints "Analytics: name {key=value, ...}".</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}";
            Debug.Log("Analytics: " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }
}
