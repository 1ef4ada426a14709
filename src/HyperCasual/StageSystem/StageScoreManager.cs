/*
 * Keeps per-stage play and clear statistics and stage progress for one named mode, persisting them
 * in key-value stores obtained from a repository. Each stage's ScoreSet lives in a store shared by
 * a block of 100 stage IDs, cached in scoreStores, while a separate meta data store holds the last
 * played, last cleared and highest cleared stage IDs. A play is counted by StartStage or, when
 * that wasn't called, by the Fail or Success ending the attempt, tracked through
 * isStartStageCalled. Success also updates score totals and the best score under isBetterScore,
 * and Fail and Success can report counts to UserDataManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HyperCasual.Storages;
using HyperCasual.User;

namespace HyperCasual.StageSystem
{
	public class StageScoreManager
	{
		public const string DefaultKey = "Normal";

		static StageScoreManager instance;
		/// <summary>
		/// Lazily created manager named "Normal" in which higher scores win.
		/// </summary>
		public static StageScoreManager Default {
			get {
				if (instance == null) {
					instance = new StageScoreManager(DefaultKey);
				}
				return instance;
			}
		}

		KeyValueStore metaDataStore;

		/// <summary>
		/// Called as isBetterScore(stored best, new score); true replaces the best, and with the
		/// default pre &lt; next equal scores never win.
		/// </summary>
		Func<long, long, bool> isBetterScore;

		IKeyValueStoreRepository kvsRepository;

		string name;

		public string Name {
			get { return name; }
		}


		/// <summary>
		/// Whether save the aggregate data on user saves, so that you can query these data from user data manager.
		/// </summary>
		/// <value>
		/// <c>true</c> if coorperate with user data manager; otherwise, <c>false</c>.
		/// </value>
		public bool CoorperateWithUserDataManager {
			get;
			set;
		}

		/// <summary>
		/// Whether send log data to analytics manager. This log allows us to trace how user plays the game.
		/// </summary>
		/// <value><c>true</c> if coorperate with analytics manager; otherwise, <c>false</c>.</value>
		public bool CoorperateWithAnalyticsManager {
			get;
			set;
		}

		#region Meta data

		#region static values
		const string LastPlayStageIDKey = "LastPlayStageID";
		const string LastClearStageIDKey = "LastClearStageID";
		const string MaxClearStageIDKey = "MaxClearStageID";
		#endregion

		public int LastPlayStageID {
			get {
				return metaDataStore.GetInt (LastPlayStageIDKey);
			}
			set {
				metaDataStore.Set<int> (LastPlayStageIDKey, value);
			}
		}

		public int LastClearStageID {
			get {
				return metaDataStore.GetInt (LastClearStageIDKey);
			}
			set {
				metaDataStore.Set<int> (LastClearStageIDKey, value);
			}
		}

		public int MaxClearStageID {
			get {
				return metaDataStore.GetInt (MaxClearStageIDKey);
			}
			set {
				metaDataStore.Set<int> (MaxClearStageIDKey, value);
			}
		}
		#endregion




		public StageScoreManager(string name): this(name, (pre, next) => pre < next, KeyValueStore.Repo) {

		}

		/// <summary>
		/// Score stores by bucket key, so each bucket is fetched from the repository at most once
		/// per manager.
		/// </summary>
		Dictionary<string, KeyValueStore> scoreStores = new Dictionary<string, KeyValueStore>();
		public StageScoreManager(string name, Func<long, long, bool> isBetterScore, IKeyValueStoreRepository keyValueStoreRepository)
		{
			this.name = name;
			this.isBetterScore = isBetterScore;
            this.kvsRepository = keyValueStoreRepository;
            this.CoorperateWithUserDataManager = true;
            this.CoorperateWithAnalyticsManager = true;

            // The meta data key starts with the mode name, so managers with different names never
            // share progress.
            this.metaDataStore = kvsRepository.Get(name + ".MetaData");
		}

        protected virtual string ToKVSKey(int stageId)
        {
            // Integer division buckets IDs by hundreds: with name Normal, stage 257 maps to
            // Normal.Til200 and stage 42 to Normal.Til0. Changing this mapping moves where
            // existing saves are looked up.
            return name + ".Til" + (stageId / 100) * 100;
        }

        private KeyValueStore GetStore(int stageId)
        {
            string key = ToKVSKey(stageId);
            if (scoreStores.ContainsKey(key))
            {
                return scoreStores[key];
            }

            // The repository key repeats the name, giving Normal.Normal.Til200 for stage 257.
            KeyValueStore scoreStore = kvsRepository.Get(name + "." + key);
            scoreStores[key] = scoreStore;
            return scoreStore;
        }

        #region DataKeys
        string GetStageName(int stageId)
        {
            return String.Format("{0}:{1:000000}", name, stageId);
        }
        #endregion




        #region save functions
        /// <summary>
        /// Counts the play up front and sets the flag so the Fail or Success ending this attempt
        /// won't count it again; unlike those, it doesn't notify UserDataManager.
        /// </summary>
        public void StartStage(int stageId) {
			KeyValueStore scoreStore = GetStore(stageId);
			string key = stageId.ToString();


			ScoreSet scoreSet = null;
			if (scoreStore.HasKey (key)) {
				scoreSet = scoreStore.Get<ScoreSet> (key);
				scoreSet.playCount = scoreSet.playCount + 1;

				scoreSet.isStartStageCalled = true;
			} else {
				scoreSet = new ScoreSet ();
				scoreSet.playCount = 1;
				scoreSet.isStartStageCalled = true;
			}
			scoreStore.SetMultiKeysScope(() => scoreStore.Set<ScoreSet> (key, scoreSet));

			metaDataStore.SetMultiKeysScope (() => {
				LastPlayStageID = stageId;
			});
		}

		public void Fail(int stageId) {
			KeyValueStore scoreStore = GetStore(stageId);
			string key = stageId.ToString ();

			ScoreSet scoreSet = null;
			if (scoreStore.HasKey (key)) {
				scoreSet = scoreStore.Get<ScoreSet> (key);
				// Example: StartStage(5) leaves playCount 1 with the flag set; Fail(5) keeps
				// playCount 1 and clears the flag; a second Fail(5) without StartStage raises it
				// to 2.
				if (!scoreSet.isStartStageCalled) {
					scoreSet.playCount++;
				}
				scoreSet.isStartStageCalled = false;
			} else {
				scoreSet = new ScoreSet ();
				scoreSet.clearCount = 0;
				scoreSet.playCount = 1;
				
				scoreSet.isStartStageCalled = false;
			}
			scoreStore.SetMultiKeysScope(() => scoreStore.Set<ScoreSet> (key, scoreSet));

			metaDataStore.SetMultiKeysScope (() => {
				LastPlayStageID = stageId;
			});

            if (CoorperateWithUserDataManager)
            {
                SettingsObject<UserDataManager>.Instance.IncrementGamePlayCount(1);
            }
		}

		public bool Success(int stageId, long score, int continueCount) {
			KeyValueStore scoreStore = GetStore(stageId);
			string key = stageId.ToString();

			ScoreSet scoreSet = null;
			bool isBestScore = false;
			if (scoreStore.HasKey (key)) {
				scoreSet = scoreStore.Get<ScoreSet> (key);
				scoreSet.clearCount = scoreSet.clearCount + 1;
				scoreSet.lastScore = score;
				scoreSet.totalScore += score;
				scoreSet.totalContinueCount += continueCount;
				scoreSet.lastContinueCount = continueCount;
				if (!scoreSet.isStartStageCalled) {
					scoreSet.playCount++;
				}
				scoreSet.isStartStageCalled = false;

				// The clearCount == 1 check makes the first clear the best even when StartStage or
				// Fail created the set with bestScore 0, which a lower-is-better rule would never
				// see beaten by a positive score.
				if (scoreSet.clearCount == 1 || isBetterScore (scoreSet.bestScore, score)) {
					scoreSet.bestScore = score;
					isBestScore = true;
				}
			} else {
				scoreSet = new ScoreSet ();
				scoreSet.clearCount = 1;
				scoreSet.playCount = 1;
				scoreSet.lastScore = score;
				scoreSet.totalScore = score;
				scoreSet.bestScore = score;
				scoreSet.lastContinueCount = continueCount;
				scoreSet.totalContinueCount = continueCount;
				scoreSet.isStartStageCalled = false;
			}

			scoreStore.SetMultiKeysScope(() => scoreStore.Set<ScoreSet> (key, scoreSet));
			metaDataStore.SetMultiKeysScope(() => {
				LastPlayStageID = stageId;
				LastClearStageID = stageId;
				// MaxClearStageID only rises; clearing stage 3 after stage 10 leaves it at 10
				// while LastClearStageID becomes 3.
				if (MaxClearStageID < stageId) {
					MaxClearStageID = stageId;
				}
			});


            if (CoorperateWithUserDataManager)
            {
                SettingsObject<UserDataManager>.Instance.IncrementGamePlayCount(1);
                SettingsObject<UserDataManager>.Instance.IncrementContinueCount(continueCount);
            }

			// True whenever the best score was replaced, including every first clear.
			return isBestScore;
		}
		#endregion

		#region General access methods for saved data
		/// <summary>
		/// Returns True if specific stage was played or cleared by user at least once.
		/// </summary>
		/// <returns><c>true</c>, if score set was HasScoreSeted, <c>false</c> otherwise.</returns>
		/// <param name="stageId">Stage identifier.</param>
		public bool HasScoreSet(int stageId) {
			KeyValueStore scoreStore = GetStore(stageId);
			// Also true for stages only started or failed, since those create a ScoreSet too.
			return scoreStore.HasKey(stageId.ToString());
		}

		public ScoreSet GetScoreSet(int stageId) {
			KeyValueStore scoreStore = GetStore(stageId);
			if (scoreStore.HasKey(stageId.ToString())) {
				return scoreStore.Get<ScoreSet>(stageId.ToString());
			}
			return null;
		}

		public long GetBestScore(int stageId, long defaultValue = 0L) {
			ScoreSet scoreSet = GetScoreSet(stageId);
			return scoreSet != null ? scoreSet.bestScore : defaultValue;
		}

		private const string DataSuffix = ".Data";
		public void SaveStageData(int stageId, object data)
		{
			// Stage data shares the bucket store with the ScoreSets under stageId plus .Data, such
			// as 257.Data, so it can't collide with the plain 257 score key.
			GetStore(stageId).Set<object>(stageId + DataSuffix, data);
		}

		public T LoadStageData<T>(int stageId)
		{
			return GetStore(stageId).Get<T>(stageId + DataSuffix);
		}

		public void DeleteStageData(int stageId)
		{
			GetStore(stageId).Remove(stageId + DataSuffix);
		}
		#endregion
	}
}
