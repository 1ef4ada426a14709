namespace HyperCasual.RemoteConfig
{
    /// <summary>
    /// A class attribute meaning the class can has properties configurable by remote config system.
    /// Use this with the <see cref="RemoteConfigValueAttribute"/> class attribute.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public class RemoteConfigurableAttribute : System.Attribute
    {
        /// <summary>
        /// Only one may be placed on a class; it carries no data of its own.
        /// </summary>
        public RemoteConfigurableAttribute()
        {
        }
    }
}
