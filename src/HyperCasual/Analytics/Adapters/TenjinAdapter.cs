/*
 * A filtered adapter with two setups: the default one passes only a fixed list of event names, and
 * the key constructor passes only the given key instances.
 */
using System.Collections.Generic;

namespace HyperCasual.Analytics.Adapters
{
    public class TenjinAdapter : FilteredAnalyticsAdapter
    {
        public TenjinAdapter() { }

        public TenjinAdapter(params IEventKey[] acceptKeys)
        {
            AddFilter(new EventKeyListFilter(acceptKeys));
        }

        /// <summary>
        /// Matches by name, so any key whose cleaned EventName equals one of these strings passes,
        /// whichever instance it is.
        /// </summary>
        public static TenjinAdapter CreateDefault()
        {
            HashSet<string> eventNames = new HashSet<string>();
            //とりあえず最初のパズルのスコアとステージ終了は送ることに
            eventNames.Add("post_best_score");
            eventNames.Add("stage_first_end");
            var filter = new EventNameFilter(eventNames);
            var tenjin = new TenjinAdapter();
            tenjin.AddFilter(filter);
            return tenjin;
        }

        protected override void Send(IEventKey eventKey, params object[] parameters)
        {
        }
    }
}
