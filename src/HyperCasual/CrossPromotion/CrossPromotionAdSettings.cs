/*
 * Asset, made from the editor's Create menu, listing the entries CrossPromotionAdManager filters
 * and rotates through.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HyperCasual.CrossPromotion
{
    [CreateAssetMenu(menuName = "HyperCasual/Create CrossPromotionAdSettings")]
    public class CrossPromotionAdSettings : ScriptableObject
    {
        public List<CrossPromotionAdSetting> settings = new List<CrossPromotionAdSetting>();
    }
}
