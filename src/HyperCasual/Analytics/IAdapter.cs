namespace HyperCasual.Analytics
{
    /// <summary>
    /// A destination for analytics events; each send reports whether the event went out.
    /// </summary>
    public interface IAdapter
    {
        bool SendEvent(EventKey eventKey);
        bool SendEvent<T1>(EventKey<T1> eventKey, T1 p1);
        bool SendEvent<T1, T2>(EventKey<T1, T2> eventKey, T1 p1, T2 p2);
        bool SendEvent<T1, T2, T3>(EventKey<T1, T2, T3> eventKey, T1 p1, T2 p2, T3 p3);
        bool SendEvent<T1, T2, T3, T4>(EventKey<T1, T2, T3, T4> eventKey, T1 p1, T2 p2, T3 p3, T4 p4);
    }
}
