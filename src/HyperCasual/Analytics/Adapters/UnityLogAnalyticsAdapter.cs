/*
 * Writes each event to the Unity console as one line instead of sending it anywhere, and reports
 * success for every event.
 */
using System.Text;
using UnityEngine;

namespace HyperCasual.Analytics.Adapters
{
    public class UnityLogAnalyticsAdapter : AnalyticsAdapter
    {
        protected internal override bool _SendEvent(IEventKey eventKey, params object[] parameters)
        {
            // For key "stage_end" with parameter name "score" and value 120, the line is
            // AnalyticsEvent:stage_end, score=120.
            StringBuilder result = new StringBuilder();
            result.AppendFormat("AnalyticsEvent:{0}", eventKey.EventName);
            for (int i = 0; i < parameters.Length; i++)
            {
                result.Append(", ");
                result.AppendFormat("{0}={1}",
                    eventKey.ParameterNames[i],
                    parameters[i]
                );
            }
            Debug.Log(result.ToString());
            return true;//本物と違って何もアクセスしないので絶対に送信できる。
        }
    }
}
