/*
 * Names log levels; Info, value 0, is the only one declared.
 */
namespace HyperCasual.Storages
{
    public enum LogLevel
    {
        Info,
    }
}
