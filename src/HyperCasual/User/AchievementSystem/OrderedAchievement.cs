/*
 * Chains achievements so that each one must wait for the one registered before it.
 * OrderedAchievementManager passes the previously added achievement to RegisterToLast before
 * adding the new one. RegisterToLast unlocks the new achievement at once, or subscribes it to
 * unlock when the earlier one is achieved. Group names are prefixed with "Ordered", so group
 * "Default" and key "A" are stored under "OrderedDefault_A".
 */
using HyperCasual.Storages;
using System;
using System.Linq;
using UnityEngine;

namespace HyperCasual.User.AchievementSystem
{
    /// <summary>
    /// Starts locked and can be achieved only once the achievement registered before it is
    /// achieved.
    /// </summary>
    [Serializable]
    public class OrderedAchievement : Achievement
    {
		[SerializeField]
		protected bool isLocked = default;
		public bool IsLocked => isLocked;

		/// <summary>
		/// Adds the lock check in front of the base checks for not yet achieved and condition met.
		/// </summary>
		protected override bool canUnlockFirst => !isLocked && base.canUnlockFirst;   //달성할 수 있는 상태인지

		public OrderedAchievement(string key, string group, string description, Func<bool> achievingCondition) : base(key, group, description, achievingCondition)
        {
            isLocked = true;
        }

        public void RegisterToLast(Achievement last)
        {
            if (last == null || last.IsAchieved)
            {
                // The first in a manager, or one after an achieved one, is unlocked at once.
                Unlock();
            }
            else
            {
                // Subscribed after the manager's SaveAchievement handler on the earlier
                // achievement, so that achievement is saved before this one unlocks. Inside
                // CheckAllAchievement's loop, this unlock happens before the loop reaches the next
                // achievement, so the next achievement can also be achieved in the same pass.
                last.OnAchieved += a => Unlock();
            }
        }

        protected void Unlock()
        {
            isLocked = false;
        }
    }

	public class OrderedAchievementManager : AchievementManager
	{
		protected OrderedAchievementManager(KeyValueStore store) : base(store) { }

		/// <summary>
		/// Hides the base Get and opens the same store name, but returns a manager that builds
		/// ordered achievements.
		/// </summary>
		public static new OrderedAchievementManager Get(string key = "__Default")
		{
			return new OrderedAchievementManager(KeyValueStore.Get("__HyperCommonAchievement." + key));
		}

		public override Achievement MakeNewAchievement(string key, string description,
			Func<bool> achievingCondition, string groupName = "Default")
		{
			var achievement = GetAchievement<OrderedAchievement>(key, "Ordered" + groupName);

			if (achievement == null)
			{
				achievement = new OrderedAchievement(key, "Ordered" + groupName, description, achievingCondition);
			}
			else
			{
				achievement.SetConstData(key, "Ordered" + groupName, description, achievingCondition);
			}

			// This call must come before Add, so that LastOrDefault returns the previously
			// registered achievement and not this one. Registration order therefore sets the
			// chain.
			achievement.RegisterToLast(Achievements.LastOrDefault());
			Achievements.Add(achievement);
			achievement.OnAchieved += SaveAchievement;

			return achievement;
		}
	}
}
