/*
 * Forwards events to Unity Analytics custom events, with parameter values keyed by the event key's
 * parameter names. Its default setup accepts every event.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace HyperCasual.Analytics.Adapters
{
    public class UnityAnalyticsAdapter : FilteredAnalyticsAdapter
    {
        public static UnityAnalyticsAdapter CreateDefault()
        {
            UnityAnalyticsAdapter unity = new UnityAnalyticsAdapter();
            unity.AddFilter(new AllFilter());
            return unity;
        }

        protected override void Send(IEventKey eventKey, params object[] parameters)
        {
            //パラメータなしを送るとき
            if (parameters.Length == 0)
            {
                UnityEngine.Analytics.Analytics.CustomEvent(eventKey.EventName);
                return;
            }
            //パラメータ作り
            var dictionary = CreateParameters(eventKey, parameters);
            UnityEngine.Analytics.Analytics.CustomEvent(eventKey.EventName, dictionary);
        }
        /// <summary>
        /// Builds the name-to-value map by position: names ("score", "level") with values (120, 3)
        /// give score=120 and level=3. If two names are equal the later value wins, because the
        /// indexer overwrites the earlier entry.
        /// </summary>
        Dictionary<string, object> CreateParameters(IEventKey eventKey, object[] parameters)
        {
            var Ret = new Dictionary<string, object>(eventKey.ParameterCount);
            for (int i = 0; i < eventKey.ParameterCount; i++)
            {
                Ret[eventKey.ParameterNames[i]] = parameters[i];
            }
            return Ret;
        }
    }
}
