/*
 * Tracks the player's per-match and lifetime statistics, experience and rank. Awake loads them
 * from the "DefaultKVS" key-value store, and SaveScore writes them back. Start subscribes to
 * game-state events: the countdown resets match values, game updates sample ball size, and lose
 * and success record the stage outcome and victory rate. The result state turns kills and
 * finishing place into experience, saves, and sends result and status events through
 * SnowballEventManager. Player death and win callbacks build the elimination ranking. Most
 * statistics live in reactive properties whose observables are exposed for listeners.
 */
using HyperCasual.Storages;
using HyperCasual.StageSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class ScoreManager : HyperCasual.SingletonMonoBehaviour<ScoreManager>
{
    // =============================================================
    // Rx
    // =============================================================

    private ReactiveProperty<int> RPkillPerOneGame = new ReactiveProperty<int>();
    private ReactiveProperty<int> RPTotalKillCount = new ReactiveProperty<int>();
    private ReactiveProperty<float> RPMaxSnowballSizeRate = new ReactiveProperty<float>();

    private ReactiveProperty<int> RPExp = new ReactiveProperty<int>();
    private ReactiveProperty<int> RPRank = new ReactiveProperty<int>();
    private ReactiveProperty<int> RPTopCount = new ReactiveProperty<int>();

    private ReactiveProperty<float> RPTotalRunLength = new ReactiveProperty<float>();
    private ReactiveProperty<float> RPMaxBlowDistance = new ReactiveProperty<float>();
    private ReactiveProperty<float> RPTotalBlowDistance = new ReactiveProperty<float>();

    // =============================================================
    // Data
    [SerializeField]
    private BallHolderController player;

    /// <summary>
    /// Players in the order they left the match (eliminated first, winner last), each at most once;
    /// cleared at every countdown start.
    /// </summary>
    private List<BallHolderController> ranking = new List<BallHolderController>();
    public IEnumerable<BallHolderController> OrderOfName => ranking;
    public int Exp => RPExp.Value;
    public int Rank => RPRank.Value;
    /// <summary>
    /// Captured at the start of the result state, before this match's experience is added, so it
    /// can be compared with Rank afterwards.
    /// </summary>
    public int prevRank { get; private set; } = 0;

    public int KillPerOneGame => RPkillPerOneGame.Value;
    public float MaxSnowballSizeRate => RPMaxSnowballSizeRate.Value;

    /// <summary>
    /// Finishing place: int.MaxValue after the countdown reset, then set on the player's death or
    /// to 1 on success.
    /// </summary>
    public int playerOrder { get; private set; }
    public int BestOrder { get; private set; }
    public int TopCount => RPTopCount.Value;

    public int TotalKillCount => RPTotalKillCount.Value;
    public int PlayCount => stageScoreManager.GetScoreSet(0)?.playCount ?? 0;
    public long MaxKillPer1Game => stageScoreManager.GetScoreSet(0)?.bestScore ?? 0;

    public int currentExp { get; private set; } = 0;

    public float TotalRunLength => RPTotalRunLength.Value;
    public float MaxBlowDistance => RPMaxBlowDistance.Value;
    public float TotalBlowDistance => RPTotalBlowDistance.Value;

    private float GameStartTime;
    /// <summary>
    /// Unscaled time keeps Time.timeScale changes from altering the measured duration.
    /// </summary>
    public float currentPlayTime => Time.unscaledTime - GameStartTime;

    // metadata
    int LifeSaverCount;
    /// <summary>
    /// Weighted running average of wins (1) and losses (0), updated by UpdateVictoryRate and
    /// persisted in SaveScore.
    /// </summary>
    public float VictoryRate { get; private set; } = 0;

    #region TEXT_DATA
    /// <summary>
    /// Indexed directly by finishing place, so places 0 and 1 both give 100 and place 8 gives 3;
    /// ExpByOrder returns 1 for any place past the end.
    /// </summary>
    private static readonly int[] expByOrder = { 100, 100, 50, 30, 20, 15, 10, 5, 3 };
    /// <summary>
    /// Per-rank experience steps that Awake turns into cumulative thresholds; the first three give
    /// 10, 25 and 45.
    /// </summary>
    private static readonly int[] requireExp = {
        10,15,20,25,30,
        150,200,250,300,350,400,
        500,600,700,800,600,
        1100,1200,1300,
        1400,1000,1200,1400,1600,1800,2000,2300,2600,
        2900,3200,2000,2500,3000,3500,4000
    };
    /// <summary>
    /// Extra experience required for each mythic step beyond the last cumulative threshold.
    /// </summary>
    private static readonly int requireExpForMythic = 4000;
    public static readonly string[] RankNames = {
        "bronze",
        "silver",
        "gold",
        "diamond",
        "expert",
        "master",
        "legend",
        "mythic"
    };
    #endregion TEXT_DATA
    #region keyValueStoreKeys
    /// <summary>
    /// Store key names shared by Awake and SaveScore; renaming one orphans the value saved under
    /// the old name.
    /// </summary>
    static class Keys
    {
        public static string exp = "Exp";
        public static string rank = "Rank";
        public static string bestOrder = "BestOrder";
        public static string topCount = "orderCount";
        public static string totalKill = "totalKillCount";
        public static string ballSizeRate = "ballSizeRate";
        public static string runLength = "runlength";
        public static string maxBlowDistance = "maxblowdistance";
        public static string totalBlowDistance = "totalblowdistance";
        public static string victoryRate = "victoryrate";
    }
    #endregion keyValueStoreKeys
    private KeyValueStore store;
    StageScoreManager stageScoreManager;

    // 表示用のデータ
    private Vector3 prevPlayerPos;

    #region unity method and initialize methods
    private void Awake()
    {
        store = KeyValueStore.Get("DefaultKVS");
        RPExp.Value = store.GetInt(Keys.exp, 0);
        // Defaults to 10 when nothing is stored, so SaveScore records only places better than 10.
        BestOrder = store.GetInt(Keys.bestOrder, 10);
        RPTopCount.Value = store.GetInt(Keys.topCount, 0);
        RPTotalKillCount.Value = store.GetInt(Keys.totalKill, 0);
        RPMaxSnowballSizeRate.Value = store.GetFloat(Keys.ballSizeRate, 0f);
        RPTotalRunLength.Value = store.GetFloat(Keys.runLength, 0f);
        RPMaxBlowDistance.Value = store.GetFloat(Keys.maxBlowDistance, 0f);
        RPTotalBlowDistance.Value = store.GetFloat(Keys.totalBlowDistance, 0f);
        VictoryRate = store.GetFloat(Keys.victoryRate, 0f);

        stageScoreManager = StageScoreManager.Default;

        // その他のデータを初期化
        totalRequireExp = new int[requireExp.Length];
        // The cumulative thresholds must exist before GetRankFromExp runs below, because rank is
        // derived from the loaded Exp.
        int sum = 0;
        for (int i = 0; i < requireExp.Length; i++)
        {
            sum += requireExp[i];
            totalRequireExp[i] = sum;
        }
        RPRank.Value = GetRankFromExp(Exp);
    }

    private void Start()
    {
        // The countdown reset runs before Game start, so kills and ranking from a previous match
        // never carry over.
        StateManager.CountDown.OnStart.Subscribe((a) =>
        {
            ResetScoreOnStartGame();
        });
        StateManager.Game.OnStart.Subscribe((a) =>
        {
            stageScoreManager.StartStage(0);
            GameStartTime = Time.unscaledTime;
            // Snapshot of lives at game start; on success the difference from the current
            // LifeCount is reported as lives used.
            LifeSaverCount = player.LifeCount;

        });
        StateManager.Game.OnUpdate.Subscribe((a) =>
        {
            UpdateScore();
        });
        StateManager.LosePlayer.OnStart.Subscribe((a) =>
        {
            stageScoreManager.Fail(0);
            // Runs after the stage failure is reported to stageScoreManager, so PlayCount inside
            // UpdateVictoryRate is read after that call.
            UpdateVictoryRate(false);
        });
        StateManager.Success.OnStart.Subscribe((a) =>
        {
            // リザルトのために
            stageScoreManager.Success(0, KillPerOneGame, LifeSaverCount - player.LifeCount);
            // A win fixes the place at 1 whatever the ranking list holds.
            playerOrder = 1;
            RPTopCount.Value++;
            UpdateVictoryRate(true);
        });
        StateManager.Result.OnStart.Subscribe((a) =>
        {
            prevRank = Rank;
            // 獲得経験値の加算・保存を行う
            currentExp = CalcExp(KillPerOneGame, playerOrder);
            AddExp(currentExp);
            SaveScore();

            // イベントの送信
            int playtime = (int)(Time.unscaledTime - GameStartTime);
            int playCount = PlayCount;
            SnowballEventManager.SendEventGameResult(playCount, playtime, KillPerOneGame, playerOrder);
            SnowballEventManager.SendEventPlayerStatus(playCount, Exp, Rank, VictoryRate);
        });
        StateManager.Back.OnStart.Subscribe((a) =>
        {
            SaveScore();
        });
        // 順位を更新
        GameRuleController.Instance.OnDeadPlayer += (BallHolderController player) =>
        {
            if (player == this.player)
            {
                // Computed before the player is added to the ranking: with 10 players and 3
                // already out, the player finishes 7th.
                this.playerOrder = GameRuleController.Instance.PlayerNum - ranking.Count;
            }
            AddPlayerToOrder(player);
        };
        GameRuleController.Instance.OnWonPlayer += (BallHolderController winner) =>
        {
            AddPlayerToOrder(winner);
        };
        // 統計情報を記録
        this.player.OnKillPlayer += (int score, BallHolderController target) =>
        {
            RPkillPerOneGame.Value++;
            RPTotalKillCount.Value++;
        };
        this.player.OnRun += (float distance) =>
        {
            RPTotalRunLength.Value += distance;
        };
        this.player.OnBlowingOtherPlayer += (float distance, float diff, BallHolderController enemy) =>
        {
            // Keeps the longest single blow seen; only positive diff values add to the running
            // total.
            if (distance > MaxBlowDistance)
            {
                RPMaxBlowDistance.Value = distance;
            }
            if (diff > 0)
            {
                RPTotalBlowDistance.Value += diff;
            }
        };
    }
    #endregion unity method and initialize methods

    public event Action<BallHolderController> OnAddPlayerName;
    public void AddPlayerToOrder(BallHolderController player)
    {
        // The Contains check stops a player from being listed or announced twice if both callbacks
        // report them.
        if (!ranking.Contains(player))
        {
            ranking.Add(player);
            OnAddPlayerName?.Invoke(player);
        }
    }
    public int AddExtExp(float mul)
    {
        // The multiplier is reduced by one so only the part above the base is granted: mul 3 with
        // currentExp 90 adds 180, and any mul below 2 adds nothing.
        mul -= 1;
        if (mul < 1)
        {
            return 0;
        }
        int exp = (int)(currentExp * mul);
        AddExp(exp);
        SaveScore();
        return exp;
    }
    public int AddRewardExp(int exp)
    {
        AddExp(exp);
        SaveScore();
        return exp;
    }

    public IObservable<int> OnUpdateKillPerOneGame => RPkillPerOneGame;
    public IObservable<int> OnUpdateTotalKill => RPTotalKillCount;
    public IObservable<float> OnUpdateMaxSnowballSizeRate => RPMaxSnowballSizeRate;

    public IObservable<int> OnUpdateExp => RPExp;
    public IObservable<int> OnUpdateRank => RPRank;
    public IObservable<int> OnUpdateTopCount => RPTopCount;

    public IObservable<float> OnUpdateRunLength => RPTotalRunLength;
    public IObservable<float> OnUpdateMaxBlowDistance => RPMaxBlowDistance;
    public IObservable<float> OnUpdateTotalBlowDistance => RPTotalBlowDistance;

    // 勝率の更新
    private void UpdateVictoryRate(bool isVictory)
    {
        float val = isVictory ? 1 : 0;

        // With PlayCount 4 and a dilution count of 10, div is 4, so a win moves a rate of 0.5 to
        // 0.5×0.75 + 0.25 = 0.625; once plays exceed the dilution count, each result carries a
        // fixed weight.
        int div = Mathf.Min(PlayCount, HyperCasual.SingletonMonoBehaviour<SettingManager>.Instance.VictoryRateDilutionCount);

        float div1 = 1f / div;

        VictoryRate = VictoryRate * (1 - div1) + val * div1;
    }
    public static int ExpByOrder(int order)
    {
        if (order < expByOrder.Length)
        {
            return expByOrder[order];
        }
        else
        {
            return 1;
        }
    }
    public int GetRankFromExp(int exp)
    {
        int rank = 0;
        // Counts thresholds already reached: exp 30 passes 10 and 25 but not 45, giving rank 2.
        while (exp >= GetTotalRequreExp(rank))
        {
            rank++;
        }
        return rank;
    }
    private void ResetScoreOnStartGame()
    {
        RPkillPerOneGame.Value = 0;
        ranking.Clear();
        playerOrder = int.MaxValue;
    }
    private void UpdateScore()
    {
        // With no held ball the size is 0, so the recorded maximum is left unchanged.
        float size = player.heldBall?.Size ?? 0;
        // Dividing by the player's vertical scale expresses the ball size relative to the player's
        // size.
        float sizeRate = size / player.transform.localScale.y;
        if (sizeRate > RPMaxSnowballSizeRate.Value)
        {
            RPMaxSnowballSizeRate.Value = sizeRate;
        }
    }
    public static int CalcExp(int killCount, int order)
    {
        // Base 10 plus 10 per kill plus the place bonus: 3 kills at place 2 give 10 + 30 + 50 =
        // 90, and VIP doubles this to 180.
        int exp = 10; // 経験値を稼いだ気にさせる
        exp += killCount * 10;
        exp += ExpByOrder(order);
        if (HyperCasual.SingletonMonoBehaviour<VipManager>.Instance.enableVIP)
        {
            exp = (int)(exp * 2f);
        }
        return exp;
    }
    static int[] totalRequireExp;
    public int GetTotalRequreExp(int rank)
    {
        // Mythic ranks go past the table: the threshold is the final cumulative total plus 4000
        // times the mythic step that RankIcons derives from the rank.
        if (RankIcons.Instance.IsMythic(rank))
        {
            return totalRequireExp[totalRequireExp.Length - 1] + requireExpForMythic * RankIcons.Instance.MythicRankFromRank(rank);
        }
        return totalRequireExp[rank];
    }
    private void AddExp(int exp)
    {
        Debug.Log($"add exp : {Exp} -({exp})> {Exp + exp}");
        RPExp.Value += exp;
        int rank = Rank;
        // Starts from the current rank, so rank never drops, and a large gain can climb several
        // ranks in one call.
        while (Exp >= GetTotalRequreExp(rank))
        {
            rank++;
        }
        RPRank.Value = rank;
    }
    private void SaveScore()
    {
        store.Set(Keys.exp, Exp);
        store.Set(Keys.rank, Rank);
        store.Set(Keys.topCount, TopCount);
        store.Set(Keys.totalKill, TotalKillCount);

        store.Set(Keys.runLength, TotalRunLength);

        store.Set(Keys.victoryRate, VictoryRate);
        store.Set(Keys.totalBlowDistance, TotalBlowDistance);

        // Best values are saved only when improved. The store value is compared directly; the
        // in-memory maxima start from it and persist across matches.
        if (BestOrder > playerOrder)
        {
            // A match without a recorded place leaves playerOrder at int.MaxValue, which never
            // replaces the best.
            BestOrder = playerOrder;
            store.Set(Keys.bestOrder, playerOrder);
        }
        // Maxima are compared with the stored values, so a lower in-memory value never overwrites
        // a saved record.
        if (MaxSnowballSizeRate > store.GetFloat(Keys.ballSizeRate, 0f))
        {
            store.Set(Keys.ballSizeRate, MaxSnowballSizeRate);
        }
        if (MaxBlowDistance > store.GetFloat(Keys.maxBlowDistance, 0f))
        {
            store.Set(Keys.maxBlowDistance, MaxBlowDistance);
        }
    }

    [ContextMenu("DeleteData")]
    public void DeleteData()
    {
        // Only the stores are cleared; the values already loaded in memory stay until the next
        // Awake, and a later SaveScore writes them back.
        KeyValueStore.Get("DefaultKVS").RemoveAll();
        StageScoreManager.Default.DeleteStageData(0);
        KeyValueStore.Get("Normal.MetaData").RemoveAll();
    }
}
