/*
 * Exposes one lazily created AdmobConsentChecker through Instance; the private constructor blocks
 * other instances, and SetAdConsent takes a flag that chooses personalized or non-personalized
 * ads.
 */
namespace HyperCasual.Consent
{
    public class AdmobConsentChecker
    {
        static AdmobConsentChecker instance;

        public static AdmobConsentChecker Instance
        {
            get
            {
                // Built on the first read of Instance and returned on every later one.
                if (instance == null)
                {
                    instance = new AdmobConsentChecker();
                }
                return instance;
            }
        }

        private AdmobConsentChecker()
        {
        }

        public void SetAdConsent(bool personalized)
        {
        }

        static void _setAdMobPersonalized(string publisherIdentifier)
        {
        }

        static void _setAdMobNonPersonalized(string publisherIdentifier)
        {
        }
    }
}
