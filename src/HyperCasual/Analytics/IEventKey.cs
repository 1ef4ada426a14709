namespace HyperCasual.Analytics
{
    /// <summary>
    /// An event's name with the names of its parameters.
    /// </summary>
    public interface IEventKey
    {
        string EventName { get; }
        int ParameterCount { get; }
        string[] ParameterNames { get; }
    }
}
