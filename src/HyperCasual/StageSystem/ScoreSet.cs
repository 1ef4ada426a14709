using System;

namespace HyperCasual.StageSystem
{
	[Serializable]
	public class ScoreSet
	{
		public int playCount;
		public int clearCount;
		public long lastScore;
		public int lastContinueCount;
		public long totalScore;
		public int totalContinueCount;
		public long bestScore;

		/// <summary>
		/// Whether the StartStage() function called on previous game attempt.
		/// </summary>
		public bool isStartStageCalled;

		/// <summary>
		/// Double division never throws: with no clears this gives NaN or infinity.
		/// </summary>
		public double AverageScore {
			get {
				return (double)totalScore / clearCount;
			}
		}
	}
}
