/*
 * A filter that accepts every event key, so an adapter holding it sends every event.
 */
namespace HyperCasual.Analytics.Adapters
{
    /// <summary>
    /// すべてを通過させるフィルター
    /// </summary>
    public class AllFilter : EventKeyFilter
    {
        public bool IsTargetEventKey(IEventKey eventKey)
        {
            return true;
        }
    }
}
