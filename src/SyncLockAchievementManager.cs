/*
 * Provides an achievement manager whose achievements can be re-locked. Get builds it over a
 * key-value store named from a fixed prefix plus a key. MakeNewAchievement reuses a stored
 * RelockableAchievement when one exists for the key and prefixed group, refreshing its description
 * and condition. Otherwise it creates a new one. It then saves on both achieve and lock events.
 */
using System;
using HyperCasual.Storages;
using HyperCasual.User.AchievementSystem;
using UnityEngine;

public class SyncLockAchievementManager : HyperCasual.User.AchievementSystem.AchievementManager
{
    protected SyncLockAchievementManager(KeyValueStore store) : base(store)
    {
    }

    /// <summary>
    /// Each call returns a new manager. The default key opens the store
    /// "__HyperCommonAchievement._SyncLocker".
    /// </summary>
    public static SyncLockAchievementManager Get(string key = "_SyncLocker")
    {
        return new SyncLockAchievementManager(KeyValueStore.Get("__HyperCommonAchievement." + key));
    }

    public override Achievement MakeNewAchievement(string key, string description, Func<bool> achievingCondition, string groupName = "Default")
    {
        // Every group gets an "Ordered" prefix, so the default group is stored as OrderedDefault.
        var fullGroupName = "Ordered" + groupName;
        var newAchievement = GetAchievement<RelockableAchievement>(key, fullGroupName);

        if (newAchievement == null)
        {
            newAchievement = new RelockableAchievement(key, fullGroupName, description, achievingCondition);
        }
        else
        {
            newAchievement.SetConstData(key, fullGroupName, description, achievingCondition);
        }

        Achievements.Add(newAchievement);
        // Saving on both events keeps the stored state in step when an achievement is relocked as
        // well as when it is achieved.
        newAchievement.OnAchieved += SaveAchievement;
        newAchievement.OnLocked += SaveAchievement;
        return newAchievement;
    }
}
