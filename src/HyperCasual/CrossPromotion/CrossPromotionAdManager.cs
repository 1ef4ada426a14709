/*
 * Builds, once per Init, the list of cross-promotion entries to rotate through and the device
 * details that ad links carry. LoadData copies the preset entries except those whose AppIdentifier
 * equals the running app's identifier and picks a random start index;
 * GetNextAvailableCrossPromotionAdSetting then walks the list round-robin. LoadPlatform and
 * LoadAdID fill PlatformString and AdvertisingId, the latter asynchronously. Init must run before
 * GetNextAvailableCrossPromotionAdSetting, since the list is null until then.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HyperCasual.CrossPromotion
{
    public class CrossPromotionAdManager : SettingsObject<CrossPromotionAdManager>, IInitializable
    {
        [SerializeField] private CrossPromotionAdSettings presetCrossPromotionAdSettings;
        private List<CrossPromotionAdSetting> availableCrossPromotionAdSettings;

        private int currentCrossPromotionAdIndex;

        public string AdvertisingId { get; private set; }
        public string PlatformString { get; private set; }

        public void Init()
        {
            // Guarded by IsInitialized so repeated calls don't reload the list or reset the
            // rotation.
            if (IsInitialized == false)
            {
                IsInitialized = true;

                LoadData();
                LoadDeviceInformation();
            }
        }

        private void LoadData()
        {
            availableCrossPromotionAdSettings = new List<CrossPromotionAdSetting>();
            if (presetCrossPromotionAdSettings != null)
            {
                availableCrossPromotionAdSettings.AddRange
                (
                    from setting
                        in presetCrossPromotionAdSettings.settings
                    where setting.AppIdentifier != Application.identifier
                    select setting
                );
            }

            // With an empty list this is Random.Range(0, 0), which returns 0; the getter returns
            // null before using it.
            currentCrossPromotionAdIndex = Random.Range(0, availableCrossPromotionAdSettings.Count);
        }

        private void LoadDeviceInformation()
        {
            LoadPlatform();
            LoadAdID();
        }

        private void LoadPlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer: PlatformString = "ios"; break;
                case RuntimePlatform.Android: PlatformString = "android"; break;
                // Any other platform, the editor included, yields an empty platform string.
                default: PlatformString = string.Empty; break;
            }
        }

        private void LoadAdID()
        {
            // Stays empty until the callback reports a non-null ID with tracking enabled, so links
            // built before then carry an empty advertising_id.
            AdvertisingId = string.Empty;
            Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
           {
               if (trackingEnabled && advertisingId != null)
               {
                   AdvertisingId = advertisingId;
               }
           });
        }

        public CrossPromotionAdSetting GetNextAvailableCrossPromotionAdSetting()
        {
            if (availableCrossPromotionAdSettings.Count == 0)
            {
                return null;
            }

            // Advances before reading, so the random start entry comes up last; with 3 entries and
            // start 2, calls return indexes 0, 1, 2, 0 and so on.
            int nextCrossPromotionAdIndex = (currentCrossPromotionAdIndex + 1) % availableCrossPromotionAdSettings.Count;
            CrossPromotionAdSetting nextCrossPromotionAdSetting = availableCrossPromotionAdSettings.ElementAtOrDefault(nextCrossPromotionAdIndex);

            currentCrossPromotionAdIndex = nextCrossPromotionAdIndex;

            return nextCrossPromotionAdSetting;
        }
    }
}
