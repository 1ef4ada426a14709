/*
 * Accepts event keys whose EventName appears in a set of strings, so separately created keys with
 * the same name all pass. The comparison is case-sensitive and runs against the already cleaned
 * EventName.
 */
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.Analytics.Adapters
{
    /// <summary>
    /// イベント名を文字列で登録して、該当のイベント名に合致したイベントキーを通過させる
    /// </summary>
    public class EventNameFilter : EventKeyFilter
    {
        HashSet<string> eventNames;
        public EventNameFilter(HashSet<string> eventNames)
        {
            this.eventNames = eventNames;
        }
        public EventNameFilter(params string[] eventNames)
        {
            this.eventNames = new HashSet<string>();
            foreach (var n in eventNames)
            {
                this.eventNames.Add(n);
            }
        }

        public bool IsTargetEventKey(IEventKey eventKey)
        {
            return eventNames.Contains(eventKey.EventName);
        }
    }
}
