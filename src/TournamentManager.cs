/*
 * Tracks progress in a daily five-round tournament, stored in the "tournament" key-value store,
 * and advances it from StateManager events. Awake loads the saved fields, Start subscribes to
 * Title, Success and LosePlayer, and every change is written through SaveSetting. A run's
 * thirty-minute window opens when round 1 begins, and CheckState resets progress on a later
 * calendar day.
 */
using System;
using HyperCasual;
using HyperCasual.Storages;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TournamentManager : SingletonMonoBehaviour<TournamentManager>
{
  public static readonly int RoundCount = 5;

  public bool enableTournament => currentRound > 0;
  public bool isFinished { get; private set; }
  public int currentRound { get; private set; }
  /// <summary>
  /// StartTime is reset only when round 1 begins, so this deadline covers the whole run.
  /// </summary>
  public DateTime FinishTime => StartTime + TimeSpan.FromMinutes(30);
  public bool isTournamentBattle { get; private set; }
  public int specialRewardClearedIndex { get; private set; }
  public int SpecialRewardCount => SpecialRewards.Length;
  public bool isExistSpecialReward => specialRewardClearedIndex < SpecialRewardCount;
  /// <summary>
  /// Winning round 5 raises currentRound to 6, which makes this true.
  /// </summary>
  public bool isVictoryTournament => currentRound > RoundCount;
  public bool isRewardClaimed { get; private set; }

  [SerializeField] public SkinData[] SpecialRewards = default;

  private KeyValueStore store;
  private DateTime StartTime;
  private bool isBattling;

  public event Action<int> OnGetSpecialReward;

  void Awake()
  {
    store = KeyValueStore.Get(Keys.store);
    StartTime = DateTime.FromBinary(store.Get<long>(Keys.startTime));
    currentRound = store.Get<int>(Keys.current);
    isFinished = store.Get<bool>(Keys.isFinished);
    isBattling = store.Get<bool>(Keys.isBattling);
    isRewardClaimed = store.Get<bool>(Keys.isStillGetReward);
    specialRewardClearedIndex = store.Get<int>(Keys.specialRewardIdx);

    // A battle still flagged as running at load is counted as finished, and the flag is cleared
    // and saved at once.
    if (isBattling) {
      isFinished = true;
      isBattling = false;
      SaveSetting();
    }
  }

  void Start()
  {
    StateManager.Title.OnStart.Subscribe( a => {
      CheckState();
    });
    StateManager.TournamentUI.OnStart.Subscribe( a => {
      isTournamentBattle = false;
    });
    StateManager.Matching.OnStart.Subscribe( a => {
      isTournamentBattle = false;
    });
    // Victory and Lose act only while isTournamentBattle is set, so ordinary matches leave the
    // tournament untouched. Entering Matching or TournamentUI clears that flag.
    StateManager.Success.OnStart.Subscribe( a => {
      Victory();
    });
    StateManager.LosePlayer.OnStart.Subscribe( a => {
      Lose();
    });
  }

  public bool CheckState()
  {
    var ret = false;
    // The expiry check must come before the date check. After a new day, StartTime stays at the
    // old date until round 1 starts again, so the stale FinishTime marks a tournament past round 1
    // finished and the Refresh below clears it. This expiry flag is not saved here. At round 1 the
    // window has not begun yet (a restart keeps the old StartTime), so it does not expire.
    if (currentRound > 1 && FinishTime <= DateTime.Now)
    {
      isFinished = true;
      ret = true;
    }
    if (DateTime.Today > StartTime.Date)
    {
      Refresh();
      ret = true;
    }

    return ret;
  }

  public void Refresh()
  {
    isFinished = false;
    isRewardClaimed = false;
    currentRound = 1;
    SaveSetting();
  }

  private void InitTournament()
  {
    StartTime = DateTime.Now;
  }

  /// <summary>
  /// Marks the next Success or LosePlayer as a tournament result. It saves isBattling so that a
  /// battle the app never finishes counts as finished at the next load.
  /// </summary>
  public void StartBattle()
  {
    isTournamentBattle = true;
    Debug.Log("tournament flag on now");
    if (currentRound == 1)
    {
      InitTournament();
    }
    isBattling = true;
    SaveSetting();
    
    SnowballEventManager.SendEventStartTournament(currentRound);
  }

  private void Victory()
  {
    if (isTournamentBattle)
    {
      isBattling = false;
      SnowballEventManager.SendEventEndTournament(currentRound, true);
      currentRound++;
      if (isVictoryTournament)
      {
        isFinished = true;
      }
      SaveSetting();
    }
  }

  private void Lose()
  {
    if (isTournamentBattle)
    {
      SnowballEventManager.SendEventEndTournament(currentRound, false);
      isFinished = true;
      isBattling = false;
      SaveSetting();
    }
  }

  /// <summary>
  /// While special rewards remain, this advances the cleared index and reports the new count; for
  /// example, with 3 rewards and index 0 it fires 1. Once all are given, it grants 2000 experience
  /// and opens the roulette instead.
  /// </summary>
  public void GetReward()
  {
    isRewardClaimed = true;
    if (specialRewardClearedIndex < SpecialRewardCount)
    {
      specialRewardClearedIndex++;
      OnGetSpecialReward?.Invoke(specialRewardClearedIndex);
    }
    else
    {
      SingletonMonoBehaviour<ScoreManager>.Instance.AddRewardExp(2000);
      SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.RouletteUI);
    }
    SaveSetting();
  }

  public void SaveSetting()
  {
    // AutoSave is paused so the six Set calls are written by a single Save, then turned back on.
    store.AutoSave = false;
    store.Set(Keys.startTime, StartTime.ToBinary());
    store.Set(Keys.current, currentRound);
    store.Set(Keys.isFinished, isFinished);
    store.Set(Keys.isBattling, isBattling);
    store.Set(Keys.specialRewardIdx, specialRewardClearedIndex);
    store.Set(Keys.isStillGetReward, isRewardClaimed);
    store.Save();
    store.AutoSave = true;
  }

  /// <summary>
  /// Clears only the stored keys. The fields loaded in Awake keep their values until the next load.
  /// </summary>
  [ContextMenu("Reset")]
  public void Reset()
  {
    store = KeyValueStore.Get(Keys.store);
    store.RemoveAll();
  }

  static class Keys
  {
    public static string store = "tournament";
    public static string startTime = "starttime";
    public static string current = "currentround";
    public static string isFinished = "isfinished";
    public static string isBattling = "isbattling";
    public static string specialRewardIdx = "specialrewardidx";
    public static string isStillGetReward = "isstillgetreward";
  }
}
