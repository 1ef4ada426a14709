/*
 * One cross-promotion entry: an app's title, identifier and video clip plus per-platform click and
 * impression links, where an empty link skips that action.
 */
using UnityEngine;
using UnityEngine.Video;

namespace HyperCasual.CrossPromotion
{
    [System.Serializable]
    public class CrossPromotionAdSetting
    {
        public string AppTitleText;
        public string AppIdentifier;
        public VideoClip VideoClip;

        public string IOSClickLink;
        public string IOSImpressionLink;

        public string AndroidClickLink;
        public string AndroidImpressionLink;
    }
}
