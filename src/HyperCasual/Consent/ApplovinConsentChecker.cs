/*
 * Implements ConsentChecker from two integers kept in PlayerPrefs: a sensitivity, where 0 means
 * unknown and 1 means affected, and a consent value, where 0 means undecided. ShouldShowIndicator
 * and IsDecided check the same cases and always give opposite answers. Reset deletes both keys so
 * reads fall back to 0, and the two getters convert the raw integers to Ternary and return its
 * string form.
 */
using System;
using UnityEngine;

namespace HyperCasual.Consent
{
    public class ApplovinConsentChecker : ConsentChecker
    {
        static ApplovinConsentChecker instance;

        public static ApplovinConsentChecker Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ApplovinConsentChecker();
                }
                return instance;
            }
        }

        private const string KeyForSensitivity = "ApplovinSensitivity";
        private const string KeyForConsent = "ApplovinConsent";
        private Action<bool> finished;

        private ApplovinConsentChecker()
        {
        }

        public override bool ShouldShowIndicator()
        {
            // A missing key reads as 0, so a fresh install shows the indicator; a sensitivity
            // other than 0 or 1 falls through to false.
            int sensitivityInt = PlayerPrefs.GetInt(KeyForSensitivity, 0);
            switch (sensitivityInt)
            {
                // unknown
                case 0:
                    return true;
                // affected
                case 1:
                    int consentInt = PlayerPrefs.GetInt(KeyForConsent, 0);

                    // undecided
                    if (consentInt == 0)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        public override void Init(Action<bool> finished)
        {
            this.finished = finished;
        }

        public void SetUserConsent()
        {
        }

        public override bool IsDecided()
        {
            // Mirrors ShouldShowIndicator case by case: unknown, or affected with consent 0, is
            // undecided; anything else, such as sensitivity 1 with consent 1, counts as decided.
            int sensitivityInt = PlayerPrefs.GetInt(KeyForSensitivity, 0);
            switch (sensitivityInt)
            {
                // unknown
                case 0:
                    return false;
                // affected
                case 1:
                    int consentInt = PlayerPrefs.GetInt(KeyForConsent, 0);

                    // undecided
                    if (consentInt == 0)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Afterwards both keys read as 0, so IsDecided returns false until they are written again.
        /// </summary>
        public override void Reset()
        {
            PlayerPrefs.DeleteKey(KeyForConsent);
            PlayerPrefs.DeleteKey(KeyForSensitivity);
        }

        public override string GetSensitivity()
        {
            return ((Ternary)PlayerPrefs.GetInt(KeyForSensitivity, 0)).ToString();
        }

        public override string GetConsent()
        {
            return ((Ternary)PlayerPrefs.GetInt(KeyForConsent, 0)).ToString();
        }
    }
}
