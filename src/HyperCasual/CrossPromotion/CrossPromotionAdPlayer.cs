/*
 * Shows one cross-promotion video ad in a UI panel and wires its click and impression tracking.
 * Play asks CrossPromotionAdManager for the next entry and hides the panel when none comes back;
 * otherwise it sets the title, picks the iOS links on iPhone and the Android links everywhere
 * else, binds the click handler and starts the clip on UIVideoPlayer. The impression request goes
 * out once the clip starts playing, and in the editor both click and impression are only logged.
 * The manager must be initialized before Play runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace HyperCasual.CrossPromotion
{
    public class CrossPromotionAdPlayer : MonoBehaviour
    {
        [SerializeField] private Button crossPromotionAdButton;
        [SerializeField] private UIVideoPlayer uiVideoPlayer;
        [SerializeField] private Text adTitle;
        [SerializeField] private CanvasGroup canvasGroup;
        /// <summary>
        /// When true, Start plays an ad as soon as the component starts; set it false to call Play
        /// yourself.
        /// </summary>
        [SerializeField] private bool playOnStart = true;

        private void Start()
        {
            if (playOnStart)
            {
                Play();
            }
        }

        public void Play()
        {
            // The panel is shown first and hidden again if no entry comes back.
            Show();

            // prepare
            CrossPromotionAdSetting crossPromotionAdSetting = SettingsObject<CrossPromotionAdManager>.Instance.GetNextAvailableCrossPromotionAdSetting();
            if (crossPromotionAdSetting == null)
            {
                Debug.LogWarning("no cross-promotion-ad available");
                Hide();
                return;
            }

            adTitle.text = crossPromotionAdSetting.AppTitleText;

            string clickLink = string.Empty;
            string impressionLink = string.Empty;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                clickLink = crossPromotionAdSetting.IOSClickLink;
                impressionLink = crossPromotionAdSetting.IOSImpressionLink;
            }
            else
            {
                clickLink = crossPromotionAdSetting.AndroidClickLink;
                impressionLink = crossPromotionAdSetting.AndroidImpressionLink;
            }

            // Clears the handler from a previous Play so repeated calls don't stack clicks; with
            // an empty click link the button is left with no handler.
            crossPromotionAdButton.onClick.RemoveAllListeners();
            if (clickLink != string.Empty)
            {
                // Built now from the AdvertisingId held at the time of Play, as the link plus
                // advertising_id, bundle_id and platform query values; an ID that arrives later is
                // not in this click link.
                string clickLinkWithParameter = clickLink
                    + "?advertising_id=" + SettingsObject<CrossPromotionAdManager>.Instance.AdvertisingId
                    + "&bundle_id=" + Application.identifier
                    + "&platform=" + SettingsObject<CrossPromotionAdManager>.Instance.PlatformString;
                crossPromotionAdButton.onClick.AddListener
                (() =>
                    {
                        Debug.Log("cross-promotion-ad for " + crossPromotionAdSetting.AppTitleText + " clicked");
                        if (Application.isEditor)
                        {
                            Debug.Log("skipped sending request for " + clickLinkWithParameter);
                        }
                        else
                        {
                            Application.OpenURL(clickLinkWithParameter);
                        }
                    }
                );
            }

            uiVideoPlayer.Play
            (
                crossPromotionAdSetting.VideoClip,
                onPlayStart: () =>
                {
                    Debug.Log("cross-promotion-ad for " + crossPromotionAdSetting.AppTitleText + " shown");
                    if (impressionLink != string.Empty)
                    {
                        // Built inside the play-start callback, so it uses whatever AdvertisingId
                        // the manager holds when the clip starts, which may differ from the click
                        // link's.
                        string impressionLinkWithParameter = impressionLink
                            + "?advertising_id=" + SettingsObject<CrossPromotionAdManager>.Instance.AdvertisingId
                            + "&bundle_id=" + Application.identifier
                            + "&platform=" + SettingsObject<CrossPromotionAdManager>.Instance.PlatformString;
                        if (Application.isEditor)
                        {
                            Debug.Log("skipped sending request for " + impressionLinkWithParameter);
                        }
                        else
                        {
                            StartCoroutine(GetRequest(impressionLinkWithParameter));
                        }
                    }
                }
            );
        }

        public void Show()
        {
            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }

        public void Hide()
        {
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }

        private IEnumerator GetRequest(string uri)
        {
            UnityWebRequest uwr = UnityWebRequest.Get(uri);
            yield return uwr.SendWebRequest();
            // Only network errors count as failures; any other response, whatever its HTTP status,
            // is logged with its body.
            if (uwr.isNetworkError)
            {
                Debug.Log("Error While Sending: " + uwr.error);
            }
            else
            {
                Debug.Log("Received: " + uwr.downloadHandler.text);
            }
            uwr.Dispose();
        }
    }
}
