namespace HyperCasual.User
{
    /// <summary>
    /// The link from a skin to the achievement that unlocks it, with that achievement's progress.
    /// </summary>
    public class SkinAchievement
    {
        public AchievementSystem.Achievement NewAchievement { get; }

        public SkinAchievement(AchievementSystem.Achievement achievement)
        {
            NewAchievement = achievement;
        }

        public float GetRatio()
        {
            return NewAchievement.Ratio;
        }

        public string GetRatioText()
        {
            return NewAchievement.RatioText;
        }
    }
}
