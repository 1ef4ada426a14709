namespace HyperCasual.RemoteConfig
{
    /// <summary>
    /// A property attribute to define how to generate <see cref="RemoteConfigBinding"/>s.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property, AllowMultiple = false)]
    public class RemoteConfigValueAttribute : System.Attribute
    {
        /// <summary>
        /// Key for remote config value.
        /// </summary>
        /// <value></value>
        public string Key { get; set; }

        /// <summary>
        /// Leaves Key null.
        /// </summary>
        public RemoteConfigValueAttribute() { }

        /// <summary>
        /// Sets the remote config key explicitly.
        /// </summary>
        public RemoteConfigValueAttribute(string key)
        {
            this.Key = key;
        }
    }
}
