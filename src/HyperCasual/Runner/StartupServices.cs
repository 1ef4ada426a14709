using HyperCasual.Consent;
using UnityEngine;

namespace HyperCasual.Runner
{
    /// <summary>
    /// Starts the consent check when the game starts; consent then activates analytics, ads and
    /// remote config.
    /// </summary>
    public static class StartupServices
    {
        [RuntimeInitializeOnLoadMethod]
        static void StartConsent()
        {
            // The first read of the instance runs ConsentManager.Init, which asks when it has to.
            _ = SettingsObject<ConsentManager>.Instance;
        }
    }
}
