/*
 * Base for analytics back ends. The typed SendEvent overloads tie the number and types of
 * arguments to the key's generic parameters, then box the values into one object array for the
 * subclass's _SendEvent. The bool result is whatever the adapter reports about sending.
 */
namespace HyperCasual.Analytics
{
    public abstract class AnalyticsAdapter : IAdapter
    {
        #region  IAdapter
        /// <summary>
        /// Event送信
        /// 各アダプタ毎の実装
        /// </summary>
        protected internal abstract bool _SendEvent(IEventKey eventKey, params object[] parameters);
        #endregion

        /// <summary>
        /// パラメータなしのイベントの送信
        /// </summary>
        public bool SendEvent(EventKey eventKey)
        {
            // No values are passed here, so _SendEvent receives an empty params array.
            return this._SendEvent(eventKey);
        }

        /// <summary>
        /// パラメータ1つのイベント送信
        /// </summary>
        public bool SendEvent<T1>(EventKey<T1> eventKey, T1 p1)
        {
            return this._SendEvent(eventKey, p1);
        }
        public bool SendEvent<T1, T2>(EventKey<T1, T2> eventKey, T1 p1, T2 p2)
        {
            return this._SendEvent(eventKey, p1, p2);
        }
        public bool SendEvent<T1, T2, T3>(EventKey<T1, T2, T3> eventKey, T1 p1, T2 p2, T3 p3)
        {
            return this._SendEvent(eventKey, p1, p2, p3);
        }
        public bool SendEvent<T1, T2, T3, T4>(EventKey<T1, T2, T3, T4> eventKey, T1 p1, T2 p2, T3 p3, T4 p4)
        {
            return this._SendEvent(eventKey, p1, p2, p3, p4);
        }
    }

}
