using System;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// One skin of a group: its name, the data object it applies and its thumbnail. A skin tied to
    /// an achievement is available only while that achievement is achieved.
    /// </summary>
    [Serializable]
    public class Skin
    {
        public string name;
        public UnityEngine.Object obj;
        public Sprite thumbnail;

        [NonSerialized]
        private SkinAchievement achievement;

        public string Name => name;
        public UnityEngine.Object Obj => obj;
        public Sprite Thumbnail => thumbnail;

        /// <summary>
        /// Null when no achievement is tied to the skin.
        /// </summary>
        public SkinAchievement Achievement
        {
            get { return achievement; }
            internal set { achievement = value; }
        }

        public bool IsSelected => SettingsObject<SkinManager>.Instance.IsSelected(this);

        public bool IsAvailable()
        {
            return achievement == null || achievement.NewAchievement.IsAchieved;
        }

        /// <summary>
        /// Available, but never selected yet.
        /// </summary>
        public bool IsNew()
        {
            return IsAvailable() && !IsSelected && !SettingsObject<SkinManager>.Instance.IsUsed(this);
        }

        /// <summary>
        /// What unlocks the skin; empty when nothing is needed.
        /// </summary>
        public string GetAchievementText()
        {
            return achievement != null ? achievement.NewAchievement.Description : "";
        }
    }
}
