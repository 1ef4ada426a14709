/*
 * Factories for common StageScoreManager setups: a lower-score-wins comparator, separately named
 * Hard and Easy modes whose keys don't overlap Normal's, and a manager with both cooperation flags
 * off.
 */
using HyperCasual.Storages;

namespace HyperCasual.StageSystem
{
	public class StageScoreManagers
	{
		public static StageScoreManager CreateLowerIsBetter(string name = "Normal") {
			return new StageScoreManager (name, (pre, next) => pre > next, KeyValueStore.Repo);
		}

		public static StageScoreManager CreateForHardMode() {
			return new StageScoreManager("Hard");
		}

		public static StageScoreManager CreateForEasyMode() {
			return new StageScoreManager("Easy");
		}

		public static StageScoreManager CreateForNoCoorperation(string name = "Normal")
		{
			return new StageScoreManager(name) { CoorperateWithUserDataManager = false, CoorperateWithAnalyticsManager = false};
		}
	}
}
