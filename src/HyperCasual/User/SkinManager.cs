using System.Collections.Generic;
using HyperCasual.Storages;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// The skins of the game in groups by body part, the selected skin of each part (saved, so
    /// the next start selects it again) and the skins already used.
    /// </summary>
    public class SkinManager : SettingsObject<SkinManager>, IInitializable
    {
        private const string StoreName = "__HyperCommonSkin";
        private const string SelectedKeyPrefix = "selected.";
        private const string UsedKeyPrefix = "used.";

        public List<SkinGroup> skinGroups = new List<SkinGroup>();

        public void Init()
        {
            IsInitialized = true;
        }

        public List<SkinGroup> GetSkinGroups()
        {
            return skinGroups;
        }

        /// <summary>
        /// Returns null when no group has this part.
        /// </summary>
        public SkinGroup GetSkinGroup(string part)
        {
            return skinGroups.Find(g => g.Part == part);
        }

        /// <summary>
        /// The saved skin of the part while it is available, else the group's first skin; always
        /// an instance held in the group.
        /// </summary>
        public Skin GetSelectedSkin(string part)
        {
            SkinGroup group = GetSkinGroup(part);
            if (group == null || group.Skins.Count == 0)
            {
                return null;
            }
            string name = Store.Get<string>(SelectedKeyPrefix + part);
            Skin selected = group.Skins.Find(s => s.Name == name);
            if (selected != null && selected.IsAvailable())
            {
                return selected;
            }
            return group.Skins[0];
        }

        /// <summary>
        /// Saves the skin as its part's selection; both it and the skin it replaces count as used
        /// from now on, so neither shows as new.
        /// </summary>
        public void SelectSkin(Skin skin)
        {
            SkinGroup group = FindGroup(skin);
            if (group == null)
            {
                return;
            }
            Skin previous = GetSelectedSkin(group.Part);
            KeyValueStore store = Store;
            store.SetMultiKeysScope(() =>
            {
                store.Set(SelectedKeyPrefix + group.Part, skin.Name);
                store.Set(UsedKey(group, previous), true);
                store.Set(UsedKey(group, skin), true);
            });
        }

        /// <summary>
        /// Ties the skin to the achievement: from now on the skin is available only while the
        /// achievement is achieved. A null skin or achievement connects nothing.
        /// </summary>
        public bool TryConnectAchievementAndSkin(Skin skin, AchievementSystem.Achievement achievement)
        {
            if (skin == null || achievement == null)
            {
                return false;
            }
            skin.Achievement = new SkinAchievement(achievement);
            return true;
        }

        internal bool IsSelected(Skin skin)
        {
            SkinGroup group = FindGroup(skin);
            return group != null && GetSelectedSkin(group.Part) == skin;
        }

        internal bool IsUsed(Skin skin)
        {
            SkinGroup group = FindGroup(skin);
            return group != null && Store.GetBool(UsedKey(group, skin));
        }

        private SkinGroup FindGroup(Skin skin)
        {
            return skinGroups.Find(g => g.Skins.Contains(skin));
        }

        private static string UsedKey(SkinGroup group, Skin skin)
        {
            return UsedKeyPrefix + group.Part + "." + skin.Name;
        }

        private static KeyValueStore Store
        {
            get { return KeyValueStore.Get(StoreName); }
        }
    }
}
