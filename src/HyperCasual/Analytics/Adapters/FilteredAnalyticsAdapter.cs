/*
 * Base for adapters that hand an event to their own Send only when at least one of their filters
 * accepts the key. The list entries are ORed, and an AndFilter gives AND inside one entry. With no
 * filters nothing is sent and the call reports false.
 */
using System.Collections.Generic;

namespace HyperCasual.Analytics.Adapters
{
    /// <summary>
    /// どのイベントを通過させるか
    /// </summary>
    public abstract class FilteredAnalyticsAdapter : AnalyticsAdapter
    {
        #region  子クラス用メソッド
        protected abstract void Send(IEventKey eventKey, params object[] parameters);
        #endregion
        public List<EventKeyFilter> filters = new List<EventKeyFilter>();

        public FilteredAnalyticsAdapter() { }
        public FilteredAnalyticsAdapter(List<EventKeyFilter> filters)
        {
            this.filters = filters;
        }
        public void AddFilter(params EventKeyFilter[] filters)
        {
            this.filters.AddRange(filters);
        }
        /// <summary>
        /// Sends at most once even when several filters match, and returns true at the first match.
        /// </summary>
        protected internal override bool _SendEvent(IEventKey eventKey, params object[] parameters)
        {
            //どれか一つに合致したら送信する
            foreach (var filter in filters)
            {
                if (filter.IsTargetEventKey(eventKey))
                {
                    Send(eventKey, parameters);
                    return true;
                }
            }
            return false;
        }
    }

}
