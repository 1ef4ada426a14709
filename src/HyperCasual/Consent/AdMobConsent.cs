using UnityEngine;

namespace HyperCasual.Consent
{
	/// <summary>
	/// An adapter class to invoke methods on native layer of iOS.
	/// </summary>
	public class AdMobConsent : MonoBehaviour
	{
	    /// <summary>
	    /// AdmobConsentChecker provides the same calls without needing a GameObject.
	    /// </summary>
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
