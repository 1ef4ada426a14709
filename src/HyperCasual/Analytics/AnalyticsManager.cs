using System.Collections.Generic;

namespace HyperCasual.Analytics
{
    /// <summary>
    /// Holds the adapters that consent activation hands over and sends each event to every one of
    /// them; each adapter's filters decide whether it passes the event on.
    /// </summary>
    public static class AnalyticsManager
    {
        static readonly List<AnalyticsAdapter> adapters = new List<AnalyticsAdapter>();

        /// <summary>
        /// Replaces the held adapters, so activating again does not send events twice.
        /// </summary>
        public static void SetAdapters(params AnalyticsAdapter[] newAdapters)
        {
            adapters.Clear();
            adapters.AddRange(newAdapters);
        }

        public static void SendEvent<T1>(EventKey<T1> eventKey, T1 p1)
        {
            foreach (var adapter in adapters)
            {
                adapter.SendEvent(eventKey, p1);
            }
        }

        public static void SendEvent<T1, T2>(EventKey<T1, T2> eventKey, T1 p1, T2 p2)
        {
            foreach (var adapter in adapters)
            {
                adapter.SendEvent(eventKey, p1, p2);
            }
        }

        public static void SendEvent<T1, T2, T3, T4>(EventKey<T1, T2, T3, T4> eventKey, T1 p1, T2 p2, T3 p3, T4 p4)
        {
            foreach (var adapter in adapters)
            {
                adapter.SendEvent(eventKey, p1, p2, p3, p4);
            }
        }
    }
}
