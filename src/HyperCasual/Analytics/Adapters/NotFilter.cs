/*
 * Inverts another filter, passing exactly the keys it rejects; Inner exposes the wrapped filter so
 * Not() can unwrap a double negation.
 */
namespace HyperCasual.Analytics.Adapters
{
    //それ以外を通過させるフィルター
    public class NotFilter : EventKeyFilter
    {
        EventKeyFilter inner;
        public EventKeyFilter Inner { get { return inner; } }
        public NotFilter(EventKeyFilter inner)
        {
            this.inner = inner;
        }

        public bool IsTargetEventKey(IEventKey eventKey)
        {
            return inner.IsTargetEventKey(eventKey) == false;
        }
    }
}
