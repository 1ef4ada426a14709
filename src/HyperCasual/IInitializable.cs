/*
 * Lets SettingsObject run Init once, on the instance's first access.
 */
namespace HyperCasual
{
    public interface IInitializable
    {
        bool IsInitialized { get; }

        void Init();
    }
}
