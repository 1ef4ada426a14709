using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.Analytics.Adapters
{
    /// <summary>
    /// イベントキーを登録して、合致したイベントキーを通過させる
    /// </summary>
    public class EventKeyListFilter : EventKeyFilter
    {
        HashSet<IEventKey> eventNames;
        public EventKeyListFilter(HashSet<IEventKey> eventNames)
        {
            this.eventNames = eventNames;
        }
        public EventKeyListFilter(params IEventKey[] eventNames)
        {
            this.eventNames = new HashSet<IEventKey>();
            foreach (var k in eventNames)
            {
                this.eventNames.Add(k);
            }
        }

        public bool IsTargetEventKey(IEventKey eventKey)
        {
            // Matches by key object identity unless the key type overrides equality, so a new key
            // with the same name does not match.
            return eventNames.Contains(eventKey);
        }
    }
}
