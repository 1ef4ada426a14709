/*
 * Decides once whether the user is in a region that needs consent, asks through a dialog when
 * needed, and then switches on analytics, ads and remote config according to the answer. Region
 * and answer are cached in a ConsentData object. It is loaded lazily from an encrypted PlayerPrefs
 * entry and written back after every change. Init drives the flow and uses isInitializing and
 * IsInitialized to stop it running twice; ActivateManagers or HideAll end it. Reset deletes the
 * stored data and runs Init again.
 */
using HyperCasual.Analytics;
using HyperCasual.Analytics.Adapters;
using HyperCasual.RemoteConfig;
using HyperCasual.Runner;
using HyperCasual.User;
using System;
using UnityEngine;

namespace HyperCasual.Consent
{
    /// <summary>
    /// 同意管理や同意ダイアログを担当する
    /// </summary>
    public class ConsentManager : SettingsObject<ConsentManager>, IInitializable
    {
        /// <summary>
        /// Opened by the dialog's privacy policy button through OpenPrivacyPolicy.
        /// </summary>
        public const string PrivacyPolicyURL = "https://www.studio-games.example/privacy.html";
        public const string TermsURL = "https://www.studio-games.example/terms.html";

        /// <summary>
        /// PlayerPrefs key of the encrypted ConsentData; ResetConsentData deletes it.
        /// </summary>
        private const string ConsentKey = "consent";

        [SerializeField]
        GameObject consentDialogPrefab;

        [Header("Debug")]
        [SerializeField]
        bool showsDebugLog = false;
        /// <summary>
        /// Used instead of the device locale in debug builds, but only until a region answer is
        /// stored. After that the saved value wins until Reset.
        /// </summary>
        [SerializeField]
        bool isSensitiveRegionForDebug = false;

        [NonSerialized]
        ConsentData _consent = null;

        [NonSerialized]
        ConsentDialog dialog;

        [NonSerialized]
        bool isInitializing;

        [SerializeField]
        UnityTimeSpan timeoutSpan = UnityTimeSpan.CreateFromTotalSeconds(10f);

        /// <summary>
        /// 初回実行タイミングでストレージからデータをロードする
        /// </summary>
        ConsentData consent
        {
            get
            {
                if (_consent == null)
                {
                    // When the load returns null, a fresh ConsentData is used, and it is not saved
                    // until a value is set on it.
                    _consent = IOUtility.PlayerPrefs.LoadEncryptedObject<ConsentData>(ConsentKey) ?? new ConsentData();
                }
                return _consent;
            }
        }

        ConsentDialog Dialog
        {
            get
            {
                if (dialog == null)
                {
                    // The dialog is created from the prefab on first use and reused after that.
                    dialog = Instantiate(consentDialogPrefab).GetComponent<ConsentDialog>();
                }
                return dialog;
            }
        }

        /// <summary>
        /// すべて同意するかを決定しているかどうか
        /// </summary>
        public bool IsDecided
        {
            get
            {
                return consent.IsDecided;
            }
        }

        /// <summary>
        /// 当社の同意を取るべきリージョンか
        /// </summary>
        /// <returns>一度もデータを保存したことがないなら実行端末のロケールを基にリージョンの判定を行う</returns>
        public bool IsSensitiveRegionForGeisha()
        {
            // Once stored, the region answer is reused on every later call and launch without
            // checking the locale again.
            if (consent.IsSensitiveRegionForGeisha != Ternary.Undefined)
            {
                return consent.IsSensitiveRegionForGeisha == Ternary.True;
            }
            else
            {
                // Release builds check the device region against SensitiveResion's list, while
                // debug builds take the inspector flag instead. Both save the result at once.
                if (Debug.isDebugBuild == false)
                {
                    bool isSensitiveRegionForRelease = SensitiveResion.IsInSensitiveRegion();
                    consent.IsSensitiveRegionForGeisha = isSensitiveRegionForRelease ? Ternary.True : Ternary.False;
                    IOUtility.PlayerPrefs.SaveEncryptedObject(ConsentKey, consent);
                    return isSensitiveRegionForRelease;
                }
                consent.IsSensitiveRegionForGeisha = isSensitiveRegionForDebug ? Ternary.True : Ternary.False;
                IOUtility.PlayerPrefs.SaveEncryptedObject(ConsentKey, consent);
                return isSensitiveRegionForDebug;
            }
        }

        /// <summary>
        /// 同意されているか
        /// </summary>
        /// <returns>未回答だった場合は未定義を返却する</returns>
        public Ternary IsConsentedToGeisha()
        {
            return consent.ConsentToGeisha;
        }

        /// <summary>
        /// 初期化。ユーザーの回答をまだ得ていない場合はここで得ることになる
        /// </summary>
        public void Init()
        {
            // Returns early outside play mode, after initialization, or while the dialog is still
            // waiting, so repeated calls cannot open a second dialog.
            if (Application.isPlaying == false || IsInitialized || isInitializing)
            {
                return;
            }
            isInitializing = true;

            // A sensitive region without an answer shows the dialog. A sensitive region with a
            // stored answer, or a region that is not sensitive, activates the managers
            // immediately.
            if (IsSensitiveRegionForGeisha())
            {
                if (consent.ConsentToGeisha == Ternary.Undefined)
                {
                    // The callback runs only after Accept. It swaps the dialog for an indicator
                    // and activates the managers, then HideAll removes the overlay and marks
                    // initialization done.
                    ShowDialogForConsentToGeisha(() =>
                    {
                        Dialog.HideDialog();
                        Dialog.ShowIndicator();
                        ActivateManagers();
                        HideAll();
                    });
                }
                else
                {
                    ActivateManagers();
                }
            }
            else
            {
                ActivateManagers();
            }
        }

        void ShowDialogForConsentToGeisha(Action accepted)
        {
            Dialog.PlivacyPolicyButton.onClick.AddListener(() =>
            {
                OpenPrivacyPolicy();
            });
            // The answer is saved before the callback runs, so ActivateManagers already sees
            // ConsentToGeisha as True.
            Dialog.AcceptButton.onClick.AddListener(() =>
            {
                SetConsentToGeisha(Ternary.True);
                accepted();
            });
            Dialog.ShowBackgrond();
            Dialog.ShowDialog();
        }


        void ShowIndicator()
        {
            Dialog.ShowBackgrond();
            Dialog.HideDialog();
            Dialog.ShowIndicator();
        }

        void OpenPrivacyPolicy()
        {
            Application.OpenURL(PrivacyPolicyURL);
        }

        void SetConsentToGeisha(Ternary state)
        {
            consent.ConsentToGeisha = state;
            IOUtility.PlayerPrefs.SaveEncryptedObject(ConsentKey, consent);

            // An Undefined answer is still saved. It then logs an error, and HideAll ends
            // initialization without activating any manager.
            if (state == Ternary.Undefined)
            {
                Debug.LogError("Consent.ConsentToGeisha must not be Ternary.Undefined.");
                HideAll();
            }
        }

        void ActivateManagers()
        {
            // Consent counts as given outside sensitive regions or when the stored answer is True;
            // a sensitive region with the answer False gives false.
            bool isConsentedToGeisha = !IsSensitiveRegionForGeisha() || consent.ConsentToGeisha == Ternary.True;
            ActivateAnalyticsManager(isConsentedToGeisha);
            ActivateAdManager(isConsentedToGeisha);
            ActivateRemoteConfigManager(isConsentedToGeisha);
            // Setting these flags here makes later Init calls return at the guard.
            isInitializing = false;
            IsInitialized = true;
        }

        void ActivateAnalyticsManager(bool isConsentedToGeisha)
        {
            // The log adapter always runs; the adapters that send data off the device need consent.
            AnalyticsManager.SetAdapters(isConsentedToGeisha
                ? new AnalyticsAdapter[] { new UnityLogAnalyticsAdapter(), UnityAnalyticsAdapter.CreateDefault(), TenjinAdapter.CreateDefault() }
                : new AnalyticsAdapter[] { new UnityLogAnalyticsAdapter() });
            ShowLog("Consent: analytics activated (consented: " + isConsentedToGeisha + ")");
        }

        void ActivateAdManager(bool isConsentedToGeisha)
        {
            // The same flag goes to AdmobConsentChecker; the log labels it as personalization.
            AdmobConsentChecker.Instance.SetAdConsent(isConsentedToGeisha);
            ShowLog("Consent: ads activated (personalized: " + isConsentedToGeisha + ")");
        }

        /// <summary>
        /// Remote config is activated whether or not consent was given; the flag is only passed in.
        /// </summary>
        void ActivateRemoteConfigManager(bool isConsentedToGeisha)
        {
            ShowLog("Consent: remote config activated");
            RemoteConfigManager.Activate();
        }

        void HideAll()
        {
            Dialog.HideIndicator();
            Dialog.HideBackground(duration: 0);
            // HideAll also finishes initialization, so later Init calls return early even when no
            // manager was activated.
            isInitializing = false;
            IsInitialized = true;
        }

        void ShowLog(string message)
        {
            // Logs only when the inspector flag is on and the build is a debug build or runs in
            // the editor.
            if (showsDebugLog)
            {
                if (Debug.isDebugBuild || Application.isEditor)
                {
                    Debug.Log(message);
                }
            }
        }
        void ResetConsentData()
        {
            IOUtility.PlayerPrefs.DeleteEncryptedKey(ConsentKey);
            ApplovinConsentChecker.Instance.Reset();
            // Clearing the cache makes the next access reload, which finds nothing and starts from
            // a fresh ConsentData.
            _consent = null;
        }

        public void Reset()
        {
            ResetConsentData();
            // IsInitialized must be cleared first, or Init would return at its guard.
            IsInitialized = false;
            Init();
        }

        /// <summary>
        /// Saved as one encrypted object under ConsentKey; its public fields are what get
        /// serialized.
        /// </summary>
        [Serializable]
        class ConsentData
        {
            //当社に対して、保存された回答を行った時のリージョン情報
            public Ternary IsSensitiveRegionForGeisha;
            //当社に対して同意したか
            public Ternary ConsentToGeisha;
            //アプラヴィンに対して同意取りをしているか
            public Ternary IsSensitiveRegionForAppLovin;
            //アプラヴィンに対して同意したか
            public Ternary ConsentToAppLovin;

            //同意を得たか
            public bool IsDecided
            {
                get
                {
                    // Decided means the region is known and, in a sensitive region, an answer
                    // exists; a region that is not sensitive counts as decided as soon as it is
                    // stored.
                    if (IsSensitiveRegionForGeisha == Ternary.Undefined)
                    {
                        return false;
                    }
                    if (IsSensitiveRegionForGeisha == Ternary.True && ConsentToGeisha == Ternary.Undefined)
                    {
                        return false;
                    }
                    return true;
                }
            }
        }
    }
}
