/*
 * An achievement that can be reset to unachieved. Relock clears isAchieved, then passes this
 * achievement to any OnLocked subscribers.
 */
using System;
using HyperCasual.User.AchievementSystem;

public class RelockableAchievement : Achievement
{
    public event Action<Achievement> OnLocked;

    public RelockableAchievement(string key, string group, string description, Func<bool> achievingCondition)
        : base(key, group, description, achievingCondition)
    {
    }

    public void Relock()
    {
        this.isAchieved = false;

        OnLocked?.Invoke(this);
    }
}
