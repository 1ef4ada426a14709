namespace HyperCasual.RemoteConfig
{
    /// <summary>
    /// Remote config for JSON text.
    /// </summary>
    public abstract class RemoteConfigJson
    {
        /// <summary>
        /// JSON text.
        /// </summary>
        /// <value></value>
        public string Json { get; internal set; }

        /// <summary>
        /// Key for JSON text.
        /// </summary>
        /// <value></value>
        public string ConfigKey { get; internal set; }
    }
}
