/*
 * Accepts only event keys that declare no parameters, such as the non-generic EventKey.
 */
namespace HyperCasual.Analytics.Adapters
{
    /// <summary>
    /// 引数が未入力のイベントを通過させるフィルター
    /// </summary>
    public class ZeroArgFilter : EventKeyFilter
    {
        public bool IsTargetEventKey(IEventKey eventKey)
        {
            return eventKey.ParameterCount == 0;
        }
    }
}
