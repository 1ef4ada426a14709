namespace HyperCasual.Storages
{
    /// <summary>
    /// The folder that stored data lives in.
    /// </summary>
    public interface DataPath
    {
        string Path { get; }
    }
}
