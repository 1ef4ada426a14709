namespace HyperCasual.Storages
{
    /// <summary>
    /// Decides whether a passed value should replace the value on storage.
    /// </summary>
    public interface OverwriteChecker<T>
    {
        bool NeedOverwrite(T onStorage, T passed);
    }
}
