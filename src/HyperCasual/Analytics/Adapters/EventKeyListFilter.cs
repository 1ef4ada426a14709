/*
 * Accepts only event keys held in a set, compared by the set's equality; the shown EventKey
 * classes do not override Equals, so the same key instances used when sending must be the ones
 * registered here.
 */
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.Analytics.Adapters
{
    /// <summary>
    /// イベントキーを登録して、合致したイベントキーを通過させる
    /// </summary>
    public class EventKeyListFilter : EventKeyFilter
    {
        HashSet<IEventKey> eventKeys;
        /// <summary>
        /// Keeps the caller's set itself, so later changes to that set change what passes.
        /// </summary>
        public EventKeyListFilter(HashSet<IEventKey> eventKeys)
        {
            this.eventKeys = eventKeys;
        }
        public EventKeyListFilter(params IEventKey[] eventKeys)
        {
            this.eventKeys = new HashSet<IEventKey>();
            foreach (var k in eventKeys)
            {
                this.eventKeys.Add(k);
            }
        }

        public bool IsTargetEventKey(IEventKey eventKey)
        {
            return eventKeys.Contains(eventKey);
        }
    }
}
