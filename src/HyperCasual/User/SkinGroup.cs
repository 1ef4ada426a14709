using System;
using System.Collections.Generic;

namespace HyperCasual.User
{
    /// <summary>
    /// The skins for one body part, e.g. "Character".
    /// </summary>
    [Serializable]
    public class SkinGroup
    {
        public string part;
        public List<Skin> skins = new List<Skin>();

        public string Part => part;
        public List<Skin> Skins => skins;

        /// <summary>
        /// The share of available skins, e.g. 3 of 12 gives 0.25; 0 for an empty group.
        /// </summary>
        public float GetAvailableRatio()
        {
            if (skins.Count == 0)
            {
                return 0f;
            }
            return (float)CountAvailable() / skins.Count;
        }

        public string GetAvailableRatioText()
        {
            return $"{CountAvailable()}/{skins.Count}";
        }

        private int CountAvailable()
        {
            return skins.FindAll(s => s.IsAvailable()).Count;
        }
    }
}
