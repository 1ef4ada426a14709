/*
 * Combines event key filters so that a key passes only when every member filter accepts it. It
 * also adds fluent And and Not helpers. AndFilters are flattened into one list when they are
 * added. Not applied to a NotFilter unwraps it instead of stacking another layer.
 */
using System.Collections.Generic;

namespace HyperCasual.Analytics.Adapters
{
    /// <summary>
    /// すべてが合致した時に通過させる
    /// </summary>
    public class AndFilter : EventKeyFilter
    {
        List<EventKeyFilter> filters = new List<EventKeyFilter>();
        public AndFilter(params EventKeyFilter[] filters)
        {
            foreach (var f in filters)
            {
                AddFilter(f);
            }
        }
        /// <summary>
        /// An added AndFilter has its members copied in rather than being nested, so
        /// a.And(b).And(c) ends as one list of three filters. Returns this so calls can be chained.
        /// </summary>
        public AndFilter AddFilter(EventKeyFilter filter)
        {
            if (filter is AndFilter)
            {
                foreach (var f in (filter as AndFilter).filters)
                {
                    filters.Add(f);
                }
                return this;
            }
            filters.Add(filter);
            return this;
        }
        /// <summary>
        /// Stops at the first filter that rejects the key; an empty list accepts every key.
        /// </summary>
        public bool IsTargetEventKey(IEventKey eventKey)
        {
            foreach (var filter in filters)
            {
                if (filter.IsTargetEventKey(eventKey) == false)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public static class EventKeyFilterExtensions
    {
        public static EventKeyFilter And(this EventKeyFilter f1, EventKeyFilter f2)
        {
            return new AndFilter(f1, f2);
        }

        /// <summary>
        /// Double negation cancels: Not of a NotFilter returns its inner filter.
        /// </summary>
        public static EventKeyFilter Not(this EventKeyFilter f)
        {
            if (f is NotFilter)
            {
                return (f as NotFilter).Inner;
            }
            return new NotFilter(f);
        }
    }
}
