namespace HyperCasual.Analytics
{
    /// <summary>
    /// Chooses the events an adapter passes on.
    /// </summary>
    public interface EventKeyFilter
    {
        bool IsTargetEventKey(IEventKey eventKey);
    }
}
