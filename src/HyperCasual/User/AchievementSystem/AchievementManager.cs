/*
 * Keeps an in-memory list of achievements backed by a KeyValueStore named
 * "__HyperCommonAchievement." plus a key. MakeNewAchievement loads any stored achievement for the
 * key, refreshes its definition and adds it to the list. It then subscribes SaveAchievement so
 * that every unlock is written to the store. CheckAllAchievement tries every listed achievement
 * and then saves once.
 */
using System.Collections.Generic;
using HyperCasual.Storages;
using System;
using System.Linq;
using UnityEngine;

namespace HyperCasual.User.AchievementSystem
{
    public class AchievementManager
    {
        protected List<Achievement> Achievements = new List<Achievement>();
		private KeyValueStore store = default;
		private const string defaultKvsKey = "__Default";

		protected AchievementManager(KeyValueStore store)
		{
			this.store = store;
		}

		/// <summary>
		/// Each call builds a new manager whose list starts empty, so achievements must be
		/// registered again through MakeNewAchievement.
		/// </summary>
		public static AchievementManager Get(string key = defaultKvsKey)
		{
			return new AchievementManager(KeyValueStore.Get("__HyperCommonAchievement." + key));
		}

        public virtual Achievement MakeNewAchievement(string key, string description,
            Func<bool> achievingCondition, string groupName = "Default")
        {
            // Store keys are the group name, an underscore and the key. For example, key "Win10"
            // in group "Default" is stored as "Default_Win10".
            var achievement = GetAchievement<Achievement>(key, groupName);
            
            if (achievement == null)
            {
                achievement = new Achievement(key, groupName, description, achievingCondition);
            }
            else
            {
                achievement.SetConstData(key, groupName, description, achievingCondition);
            }

            Achievements.Add(achievement);
            achievement.OnAchieved += SaveAchievement;
            
            return achievement;
        }

        //검증을 하기위해 등록된 업적 객체의 달성여부를 검사할 때 업적을 받은 전후에 모든 달성 여부를 조사하기 위한...
        public bool IsAchievedAllExceptFor(Achievement achievement)
        {
            // Returns true when every other registered achievement is achieved. An empty list, or
            // a list holding only the given achievement, also gives true.
            return Achievements.Where(a => a != achievement).All(a => a.IsAchieved);
        }

        public void CheckAllAchievement()
        {
            // AutoSave is off while the loop runs and one explicit Save follows, so the writes
            // made by SaveAchievement during unlocks are saved together.
            store.AutoSave = false;
            foreach (var achievement in Achievements)
            {
                achievement.TryAchieving();
            }
            store.AutoSave = true;
            store.Save();
        }

		/// <summary>
		/// Clears the store for a key without needing a manager instance.
		/// </summary>
		public static void ResetAllAchievement(string key = defaultKvsKey)
		{
			KeyValueStore.Get("__HyperCommonAchievement." + key).RemoveAll();
		}

		public void Reset()
		{
			// Only the stored data is removed; achievements already in this manager's list keep
			// their in-memory state.
			store.RemoveAll();
		}

		protected void SaveAchievement(Achievement achievement)
		{
			store.Set<Achievement>(achievement.GroupName + "_" + achievement.Key, achievement);
		}

		protected T GetAchievement<T>(string key, string groupName)
		{
			string storeKey = groupName + "_" + key;
			if (store.HasKey(storeKey))
				return store.Get<T>(storeKey);
			return default;
		}
	}
}
