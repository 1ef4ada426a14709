/*
 * Accepts only event keys that declare exactly one parameter, such as EventKey<T>.
 */
namespace HyperCasual.Analytics.Adapters
{
    /// <summary>
    /// 引数が1つのイベントを通過させるフィルター
    /// </summary>
    public class OneArgFilter : EventKeyFilter
    {
        public bool IsTargetEventKey(IEventKey eventKey)
        {
            return eventKey.ParameterCount == 1;
        }
    }
}
