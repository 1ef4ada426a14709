namespace HyperCasual.Storages
{
    /// <summary>
    /// The log level class for save data.
    /// </summary>
    public static class StorageLogLevel
    {
        /// <summary>
        /// Log level for save data.
        /// </summary>
        public static LogLevel LogLevel = LogLevel.Info;
    }
}
