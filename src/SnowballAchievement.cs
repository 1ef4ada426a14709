/*
 * Builds the game's achievement set in one pass when the component wakes, and links each
 * achievement to the character skin that has the same key. Each entry is created through one of
 * two managers fetched by key and recorded in a public list. It then gets a condition, a trigger
 * that calls TryAchieving when a score, login, rank, title, tournament or VIP event fires, ratio
 * and text functions for progress display, and a listener that opens the achieve popup. The
 * condition and progress lambdas capture ScoreManager and UserDataManager and read their values at
 * call time, not at registration. The VIP entry alone comes from the sync-lock manager and is
 * relocked when VIP ends or is off at startup.
 */
using System;
using System.Collections.Generic;
using HyperCasual;
using HyperCasual.User;
using HyperCasual.User.AchievementSystem;
using UnityEngine;
using UniRx;
using UnityEngine.Serialization;

public class SnowballAchievement : SingletonMonoBehaviour<SnowballAchievement>
{
    public AchievementManager achievementManager;

    /// <summary>
    /// Holds every achievement created in SetAchievement, in creation order, including the VIP
    /// entry; nothing in this class removes entries.
    /// </summary>
    public List<Achievement> achievements = new List<Achievement>();

    /// <summary>
    /// Registration dereferences the TitleUI, TournamentManager and VipManager instances right away
    /// to attach event handlers, so those instances have to be reachable when this Awake runs.
    /// </summary>
    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Each call repeats the whole registration. A second call appends another copy of every entry
    /// to achievements and attaches another handler per trigger, so a single score update would
    /// then call TryAchieving twice for each tier.
    /// </summary>
    public void Init()
    {
        SetAchievement();
    }

    void SetAchievement()
    {
        // Every entry except the VIP one is made on this default manager, always with the
        // "Default" fourth argument.
        var defaultManager = AchievementManager.Get("__Default");
        // The VIP entry made here is later cast to RelockableAchievement. That cast throws
        // InvalidCastException if this manager returns any other Achievement type.
        var syncLock = SyncLockAchievementManager.Get("_SyncLocker");

        // The captured score instance is read inside the condition, ratio and text lambdas each
        // time they run, so progress always reflects current values.
        var score = ScoreManager.Instance;
        var skins = SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSkinGroup("Character");
        // Looks up the skin whose Name equals the given key. List.Find returns null when no skin
        // matches, and that null is passed on unchanged to TryConnectAchievementAndSkin. Every
        // call below passes the achievement id as the key, except the VIP entry.
        Action<string, Achievement> connectWithSkin = (name, ac) =>
        {
            var skin = skins.Skins.Find(a => a.Name == name);
            SettingsObject<HyperCasual.User.SkinManager>.Instance.TryConnectAchievementAndSkin(skin,ac);
        };
        var userData = SettingsObject<UserDataManager>.Instance;
        
        // With a condition that is always true, unlocking depends only on when TryAchieving is
        // reached. Here that is the success-state trigger below.
        var aChamp = defaultManager.MakeNewAchievement(
            "champion",
            LangLocalizer.Loc("skin.firstplace"),
            () => true,
            "Default");
        achievements.Add(aChamp);
        connectWithSkin("champion", aChamp);
        // DelayFrame(2) postpones the check by two frames after the success state starts. The
        // IDisposable returned by Subscribe is not kept, here or below, so these subscriptions are
        // never ended from this class.
        StateManager.Success.OnStart.DelayFrame(2).Subscribe(_ =>
        { 
            aChamp.TryAchieving();
        });
        // The ratio is not clamped here: a TopCount of 3 gives 3 / 1f = 3.
        aChamp.RegisterRatioFunc(() => score.TopCount / 1f);
        aChamp.RegisterRatioTextFunc(() => $"{score.TopCount} / 1");
        // ActivePopup.Instance is resolved when the achievement fires, not at registration, so the
        // popup object only needs to exist by then.
        aChamp.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        // The five first-place tiers (10, 30, 50, 100, 200) each compare TopCount to their
        // threshold. Each tier attaches its own handler to OnUpdateTopCount, so one update
        // re-checks all five in registration order.
        var aChampTotal10 = defaultManager.MakeNewAchievement(
            "champTotal10",
            LangLocalizer.Loc("skin.firstplaceNtimes", 10.ToString()),
            () => score.TopCount >= 10,
            "Default");
        achievements.Add(aChampTotal10);
        connectWithSkin("champTotal10", aChampTotal10);
        score.OnUpdateTopCount.Subscribe(a =>
        { 
            aChampTotal10.TryAchieving();
        });
        // Dividing by 10f forces float division even for an integer count: TopCount 7 gives 0.7
        // and the text "7 / 10".
        aChampTotal10.RegisterRatioFunc(() => score.TopCount / 10f);
        aChampTotal10.RegisterRatioTextFunc(() => $"{score.TopCount} / 10");
        aChampTotal10.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        var aChampTotal30 = defaultManager.MakeNewAchievement(
            "champTotal30",
            LangLocalizer.Loc("skin.firstplaceNtimes", 30.ToString()),
            () => score.TopCount >= 30,
            "Default");
        achievements.Add(aChampTotal30);
        connectWithSkin("champTotal30", aChampTotal30);
        score.OnUpdateTopCount.Subscribe(a =>
        { 
            aChampTotal30.TryAchieving();
        });
        aChampTotal30.RegisterRatioFunc(() => score.TopCount / 30f);
        aChampTotal30.RegisterRatioTextFunc(() => $"{score.TopCount} / 30");
        aChampTotal30.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        var aChampTotal50 = defaultManager.MakeNewAchievement(
            "champTotal50",
            LangLocalizer.Loc("skin.firstplaceNtimes", 50.ToString()),
            () => score.TopCount >= 50,
            "Default");
        achievements.Add(aChampTotal50);
        connectWithSkin("champTotal50", aChampTotal50);
        score.OnUpdateTopCount.Subscribe(a =>
        { 
            aChampTotal50.TryAchieving();
        });
        aChampTotal50.RegisterRatioFunc(() => score.TopCount / 50f);
        aChampTotal50.RegisterRatioTextFunc(() => $"{score.TopCount} / 50");
        aChampTotal50.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        var aChampTotal100 = defaultManager.MakeNewAchievement(
            "champTotal100",
            LangLocalizer.Loc("skin.firstplaceNtimes", 100.ToString()),
            () => score.TopCount >= 100,
            "Default");
        achievements.Add(aChampTotal100);
        connectWithSkin("champTotal100", aChampTotal100);
        score.OnUpdateTopCount.Subscribe(a =>
        { 
            aChampTotal100.TryAchieving();
        });
        aChampTotal100.RegisterRatioFunc(() => score.TopCount / 100f);
        aChampTotal100.RegisterRatioTextFunc(() => $"{score.TopCount} / 100");
        aChampTotal100.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        var aChampTotal200 = defaultManager.MakeNewAchievement(
            "champTotal200",
            LangLocalizer.Loc("skin.firstplaceNtimes", 200.ToString()),
            () => score.TopCount >= 200,
            "Default");
        achievements.Add(aChampTotal200);
        connectWithSkin("champTotal200", aChampTotal200);
        score.OnUpdateTopCount.Subscribe(a =>
        { 
            aChampTotal200.TryAchieving();
        });
        aChampTotal200.RegisterRatioFunc(() => score.TopCount / 200f);
        aChampTotal200.RegisterRatioTextFunc(() => $"{score.TopCount} / 200");
        aChampTotal200.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        // The condition is always true and the trigger is a click on the title logo, so the first
        // click unlocks it. Its ratio stays 0 and its text "0/1", so no partial progress is ever
        // shown.
        var findNinja = defaultManager.MakeNewAchievement(
            "findHiddenButton",
            LangLocalizer.Loc("skin.findNinja"),
            () => true,
            "Default");
        achievements.Add(findNinja);
        connectWithSkin("findHiddenButton", findNinja);
        TitleUI.Instance.OnClickTitleLogo += () =>
        { 
            findNinja.TryAchieving();
        };
        findNinja.RegisterRatioFunc(() => 0f);
        findNinja.RegisterRatioTextFunc(() => "0/1");
        findNinja.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        // The condition reads KillPerOneGame, while ratio and text read MaxKillPer1Game. With a
        // best of 3 the display shows "3/4" and 0.75, but unlocking still needs the per-game value
        // to reach 4 when OnUpdateKillPerOneGame fires.
        var aKill4in = defaultManager.MakeNewAchievement(
            "Kill4In1Game",
            LangLocalizer.Loc("skin.killperonegame", 4.ToString()),
            () => score.KillPerOneGame >= 4,
            "Default");
        achievements.Add(aKill4in);
        connectWithSkin("Kill4In1Game", aKill4in);
        score.OnUpdateKillPerOneGame.Subscribe(a =>
        { 
            aKill4in.TryAchieving();
        });
        aKill4in.RegisterRatioFunc(() => score.MaxKillPer1Game / 4f);
        aKill4in.RegisterRatioTextFunc(() => $"{score.MaxKillPer1Game}/4");
        aKill4in.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        // Same pattern as the four-kill entry with a threshold of 6: a best of 3 shows "3/6" and a
        // ratio of 0.5.
        var aKill6in = defaultManager.MakeNewAchievement(
            "Kill6In1Game",
            LangLocalizer.Loc("skin.killperonegame", 6.ToString()),
            () => score.KillPerOneGame >= 6,
            "Default");
        achievements.Add(aKill6in);
        connectWithSkin("Kill6In1Game", aKill6in);
        score.OnUpdateKillPerOneGame.Subscribe(a =>
        { 
            aKill6in.TryAchieving();
        });
        aKill6in.RegisterRatioFunc(() => score.MaxKillPer1Game / 6f);
        aKill6in.RegisterRatioTextFunc(() => $"{score.MaxKillPer1Game}/6");
        aKill6in.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        // Unlocks once the accumulated blow distance reaches 10000. Its own
        // OnUpdateTotalBlowDistance handler re-checks it.
        var aBlowTotal10000m = defaultManager.MakeNewAchievement(
            "BlowDistanceTotal10000",
            LangLocalizer.Loc("skin.blowtotal", 10000.ToString()),
            () => score.TotalBlowDistance >= 10000,
            "Default");
        achievements.Add(aBlowTotal10000m);
        connectWithSkin("BlowDistanceTotal10000", aBlowTotal10000m);
        score.OnUpdateTotalBlowDistance.Subscribe(a =>
        { 
            aBlowTotal10000m.TryAchieving();
        });
        aBlowTotal10000m.RegisterRatioFunc(() => score.TotalBlowDistance / 10000f);
        // The :0.0 format prints one decimal: a total of 1234.56 shows "1234.6/10000", while the
        // ratio uses the unrounded value, 0.123456.
        aBlowTotal10000m.RegisterRatioTextFunc(() => $"{score.TotalBlowDistance:0.0}/10000");
        aBlowTotal10000m.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        /* Kill */
        var aKillTotal50 = defaultManager.MakeNewAchievement(
            "KillTotal50",
            LangLocalizer.Loc("skin.killtotalN", 50.ToString()),
            () => score.TotalKillCount >= 50,
            "Default");
        achievements.Add(aKillTotal50);
        connectWithSkin("KillTotal50", aKillTotal50);
        // These total-kill tiers are re-checked when the total kill count updates.
        score.OnUpdateTotalKill.Subscribe(a =>
        { 
            aKillTotal50.TryAchieving();
        });
        // Ratios above 1 pass through unclamped: 120 kills give 2.4 for this tier.
        aKillTotal50.RegisterRatioFunc(() => score.TotalKillCount / 50f);
        aKillTotal50.RegisterRatioTextFunc(() => $"{score.TotalKillCount}/50");
        aKillTotal50.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        var aKillTotal100 = defaultManager.MakeNewAchievement(
            "KillTotal100",
            LangLocalizer.Loc("skin.killtotalN", 100.ToString()),
            () => score.TotalKillCount >= 100,
            "Default");
        achievements.Add(aKillTotal100);
        connectWithSkin("KillTotal100", aKillTotal100);
        score.OnUpdateTotalKill.Subscribe(a =>
        { 
            aKillTotal100.TryAchieving();
        });
        aKillTotal100.RegisterRatioFunc(() => score.TotalKillCount / 100f);
        aKillTotal100.RegisterRatioTextFunc(() => $"{score.TotalKillCount}/100");
        aKillTotal100.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        var aKillTotal300 = defaultManager.MakeNewAchievement(
            "KillTotal300",
            LangLocalizer.Loc("skin.killtotalN", 300.ToString()),
            () => score.TotalKillCount >= 300,
            "Default");
        achievements.Add(aKillTotal300);
        connectWithSkin("KillTotal300", aKillTotal300);
        score.OnUpdateTotalKill.Subscribe(a =>
        { 
            aKillTotal300.TryAchieving();
        });
        // With 120 kills this tier reports 120 / 300f = 0.4 and "120/300".
        aKillTotal300.RegisterRatioFunc(() => score.TotalKillCount / 300f);
        aKillTotal300.RegisterRatioTextFunc(() => $"{score.TotalKillCount}/300");
        aKillTotal300.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        var aKillTotal1000 = defaultManager.MakeNewAchievement(
            "KillTotal1000",
            LangLocalizer.Loc("skin.killtotalN", 1000.ToString()),
            () => score.TotalKillCount >= 1000,
            "Default");
        achievements.Add(aKillTotal1000);
        connectWithSkin("KillTotal1000", aKillTotal1000);
        score.OnUpdateTotalKill.Subscribe(a =>
        { 
            aKillTotal1000.TryAchieving();
        });
        aKillTotal1000.RegisterRatioFunc(() => score.TotalKillCount / 1000f);
        aKillTotal1000.RegisterRatioTextFunc(() => $"{score.TotalKillCount}/1000");
        aKillTotal1000.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        // Re-checked once when the Init state ends. It needs at least two total login days, so it
        // cannot unlock on the first day.
        var aLogin = defaultManager.MakeNewAchievement(
            "loginTommorow",
            LangLocalizer.Loc("skin.logintomorrow"),
            () => userData.GetTotalLoginDays() >= 2,
            "Default");
        achievements.Add(aLogin);
        connectWithSkin("loginTommorow", aLogin);
        StateManager.Init.OnEnd.Subscribe(a =>
        { 
            aLogin.TryAchieving();
        });
        // Subtracting 1 makes the first day count as no progress: 1 total day gives 0 and "0/1",
        // and 2 days give 1 and "1/1".
        aLogin.RegisterRatioFunc(() => (userData.GetTotalLoginDays() -1 ) / 1f);
        aLogin.RegisterRatioTextFunc(() => $"{userData.GetTotalLoginDays() -1}/1");
        aLogin.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        var aLoginC7 = defaultManager.MakeNewAchievement(
            "loginContinue7",
            LangLocalizer.Loc("skin.logincontinue", 7.ToString()),
            () => userData.GetContinuousLoginDays() >= 7,
            "Default");
        achievements.Add(aLoginC7);
        connectWithSkin("loginContinue7", aLoginC7);
        // Also re-checked only when the Init state ends, so a streak crossing 7 mid-session
        // unlocks at the next pass through that state.
        StateManager.Init.OnEnd.Subscribe(a =>
        { 
            aLoginC7.TryAchieving();
        });
        // A streak of 5 days gives 5 / 7f ≈ 0.71 and the text "5/7".
        aLoginC7.RegisterRatioFunc(() => userData.GetContinuousLoginDays() / 7f);
        aLoginC7.RegisterRatioTextFunc(() => $"{userData.GetContinuousLoginDays()}/7");
        aLoginC7.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        /* Rank */
        var aRankSilver = defaultManager.MakeNewAchievement(
            "Rank1Silver",
            LangLocalizer.Loc("skin.achieverank", LangLocalizer.Loc("common.rank.silver")),
            () => score.Rank >= 6,
            "Default");
        achievements.Add(aRankSilver);
        connectWithSkin("Rank1Silver", aRankSilver);
        score.OnUpdateRank.Subscribe(a =>
        { 
            aRankSilver.TryAchieving();
        });
        // Rank 3 gives 3 / 6f = 0.5 and "3/6". The same rank is divided by each tier's threshold
        // below.
        aRankSilver.RegisterRatioFunc(() => score.Rank / 6f);
        aRankSilver.RegisterRatioTextFunc(() => $"{score.Rank}/6");
        aRankSilver.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        var aRankGold = defaultManager.MakeNewAchievement(
            "Rank2Gold",
            LangLocalizer.Loc("skin.achieverank", LangLocalizer.Loc("common.rank.gold")),
            () => score.Rank >= 12,
            "Default");
        achievements.Add(aRankGold);
        connectWithSkin("Rank2Gold", aRankGold);
        score.OnUpdateRank.Subscribe(a =>
        { 
            aRankGold.TryAchieving();
        });
        aRankGold.RegisterRatioFunc(() => score.Rank / 12f);
        aRankGold.RegisterRatioTextFunc(() => $"{score.Rank}/12");
        aRankGold.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        var aRankDiamond = defaultManager.MakeNewAchievement(
            "Rank3Diamond",
            LangLocalizer.Loc("skin.achieverank", LangLocalizer.Loc("common.rank.diamond")),
            () => score.Rank >= 18,
            "Default");
        achievements.Add(aRankDiamond);
        connectWithSkin("Rank3Diamond", aRankDiamond);
        score.OnUpdateRank.Subscribe(a =>
        { 
            aRankDiamond.TryAchieving();
        });
        aRankDiamond.RegisterRatioFunc(() => score.Rank / 18f);
        aRankDiamond.RegisterRatioTextFunc(() => $"{score.Rank}/18");
        aRankDiamond.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        var aRankExpert = defaultManager.MakeNewAchievement(
            "Rank4Expert",
            LangLocalizer.Loc("skin.achieverank", LangLocalizer.Loc("common.rank.expert")),
            () => score.Rank >= 24,
            "Default");
        achievements.Add(aRankExpert);
        connectWithSkin("Rank4Expert", aRankExpert);
        score.OnUpdateRank.Subscribe(a =>
        { 
            aRankExpert.TryAchieving();
        });
        aRankExpert.RegisterRatioFunc(() => score.Rank / 24f);
        aRankExpert.RegisterRatioTextFunc(() => $"{score.Rank}/24");
        aRankExpert.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        var aRankMaster = defaultManager.MakeNewAchievement(
            "Rank5Master",
            LangLocalizer.Loc("skin.achieverank", LangLocalizer.Loc("common.rank.master")),
            () => score.Rank >= 30,
            "Default");
        achievements.Add(aRankMaster);
        connectWithSkin("Rank5Master", aRankMaster);
        score.OnUpdateRank.Subscribe(a =>
        { 
            aRankMaster.TryAchieving();
        });
        aRankMaster.RegisterRatioFunc(() => score.Rank / 30f);
        aRankMaster.RegisterRatioTextFunc(() => $"{score.Rank}/30");
        aRankMaster.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        // The mythic entries use the achieveranksub key with a second argument ("10", "20", "50").
        // That text argument and the numeric threshold in the condition are set separately, so
        // changing one does not change the other.
        var aRankLegend = defaultManager.MakeNewAchievement(
            "Rank6Legend",
            LangLocalizer.Loc("skin.achieveranksub", LangLocalizer.Loc("common.rank.mythic"), "10"),
            () => score.Rank >= 45,
            "Default");
        achievements.Add(aRankLegend);
        connectWithSkin("Rank6Legend", aRankLegend);
        score.OnUpdateRank.Subscribe(a =>
        { 
            aRankLegend.TryAchieving();
        });
        // Rank 30 gives 30 / 45f ≈ 0.67 here, while the Master tier above already reports 1.
        aRankLegend.RegisterRatioFunc(() => score.Rank / 45f);
        aRankLegend.RegisterRatioTextFunc(() => $"{score.Rank}/45");
        aRankLegend.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        var aRankLegend2 = defaultManager.MakeNewAchievement(
            "Rank6Legend2",
            LangLocalizer.Loc("skin.achieveranksub", LangLocalizer.Loc("common.rank.mythic"), "20"),
            () => score.Rank >= 55,
            "Default");
        achievements.Add(aRankLegend2);
        connectWithSkin("Rank6Legend2", aRankLegend2);
        score.OnUpdateRank.Subscribe(a =>
        { 
            aRankLegend2.TryAchieving();
        });
        aRankLegend2.RegisterRatioFunc(() => score.Rank / 55f);
        aRankLegend2.RegisterRatioTextFunc(() => $"{score.Rank}/55");
        aRankLegend2.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        var aRankLegend3 = defaultManager.MakeNewAchievement(
            "Rank6Legend3",
            LangLocalizer.Loc("skin.achieveranksub", LangLocalizer.Loc("common.rank.mythic"), "50"),
            () => score.Rank >= 85,
            "Default");
        achievements.Add(aRankLegend3);
        connectWithSkin("Rank6Legend3", aRankLegend3);
        score.OnUpdateRank.Subscribe(a =>
        { 
            aRankLegend3.TryAchieving();
        });
        aRankLegend3.RegisterRatioFunc(() => score.Rank / 85f);
        aRankLegend3.RegisterRatioTextFunc(() => $"{score.Rank}/85");
        aRankLegend3.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        
        // The run tiers (100, 1000, 10000) share OnUpdateRunLength. Each prints TotalRunLength
        // with one decimal, e.g. 57.25 shows "57.3/100" and a ratio of 0.5725.
        var run100m = defaultManager.MakeNewAchievement(
            "run100m",
            LangLocalizer.Loc("skin.runNm", 100.ToString()),
            () => score.TotalRunLength >= 100,
            "Default");
        achievements.Add(run100m);
        connectWithSkin("run100m", run100m);
        score.OnUpdateRunLength.Subscribe(a =>
        { 
            run100m.TryAchieving();
        });
        run100m.RegisterRatioFunc(() => score.TotalRunLength / 100f);
        run100m.RegisterRatioTextFunc(() => $"{score.TotalRunLength:0.0}/100");
        run100m.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        var run1000m = defaultManager.MakeNewAchievement(
            "run1000m",
            LangLocalizer.Loc("skin.runNm", 1000.ToString()),
            () => score.TotalRunLength >= 1000,
            "Default");
        achievements.Add(run1000m);
        connectWithSkin("run1000m", run1000m);
        score.OnUpdateRunLength.Subscribe(a =>
        { 
            run1000m.TryAchieving();
        });
        run1000m.RegisterRatioFunc(() => score.TotalRunLength / 1000f);
        run1000m.RegisterRatioTextFunc(() => $"{score.TotalRunLength:0.0}/1000");
        run1000m.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        // The string "run10000m" is both the achievement id and the skin lookup key; the variable
        // name affects neither.
        var run10km = defaultManager.MakeNewAchievement(
            "run10000m",
            LangLocalizer.Loc("skin.runNm", 10000.ToString()),
            () => score.TotalRunLength >= 10000,
            "Default");
        achievements.Add(run10km);
        connectWithSkin("run10000m", run10km);
        score.OnUpdateRunLength.Subscribe(a =>
        { 
            run10km.TryAchieving();
        });
        run10km.RegisterRatioFunc(() => score.TotalRunLength / 10000f);
        run10km.RegisterRatioTextFunc(() => $"{score.TotalRunLength:0.0}/10000");
        run10km.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        // The id and skin key are "x2Snowball" while the threshold is 3. Changing the id would
        // also change which skin connectWithSkin finds.
        var aSnowballx3 = defaultManager.MakeNewAchievement(
            "x2Snowball",
            LangLocalizer.Loc("skin.snowballNtimesbigger",3.ToString()),
            () => score.MaxSnowballSizeRate >= 3,
            "Default");
        achievements.Add(aSnowballx3);
        connectWithSkin("x2Snowball", aSnowballx3);
        score.OnUpdateMaxSnowballSizeRate.Subscribe(a =>
        { 
            aSnowballx3.TryAchieving();
        });
        aSnowballx3.RegisterRatioFunc(() => score.MaxSnowballSizeRate / 3f);
        // The text truncates rather than rounds: a rate of 2.87 becomes 28.7, floors to 28, times
        // 0.1f gives about 2.8, and :0.0 prints "Best 2.8".
        aSnowballx3.RegisterRatioTextFunc(()=> $"Best {Mathf.Floor(score.MaxSnowballSizeRate * 10f) * 0.1f:0.0}");
        aSnowballx3.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        // Same pattern with a threshold of 6 under the key "x4Snowball". A best rate of 4.5 gives
        // a ratio of 0.75.
        var aSnowballx6 = defaultManager.MakeNewAchievement(
            "x4Snowball",
            LangLocalizer.Loc("skin.snowballNtimesbigger", 6.ToString()), 
            () => score.MaxSnowballSizeRate >= 6,
            "Default");
        achievements.Add(aSnowballx6);
        connectWithSkin("x4Snowball", aSnowballx6);
        score.OnUpdateMaxSnowballSizeRate.Subscribe(a =>
        { 
            aSnowballx6.TryAchieving();
        });
        aSnowballx6.RegisterRatioFunc(() => score.MaxSnowballSizeRate / 6f);
        aSnowballx6.RegisterRatioTextFunc(()=> $"Best {Mathf.Floor(score.MaxSnowballSizeRate * 10f) * 0.1f:0.0}");
        aSnowballx6.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        // Unlocked from the tournament special-reward event rather than a score. Like the
        // hidden-button entry, it shows a fixed 0 ratio and "0/1" text.
        var tournament = defaultManager.MakeNewAchievement(
            "tournament1_santa",
            LangLocalizer.Loc("skin.tournamentvictory"),
            () => true,
            "Default");
        achievements.Add(tournament);
        connectWithSkin("tournament1_santa", tournament);
        TournamentManager.Instance.OnGetSpecialReward += idx =>
        {
            // Only reward indices of 1 or more trigger the check; index 0 and negative indices are
            // ignored.
            if (idx >= 1)
            {
                tournament.TryAchieving();
            }
        };
        tournament.RegisterRatioFunc(() => 0f);
        tournament.RegisterRatioTextFunc(() => $"0/1");
        tournament.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

        // The VIP entry's id "vip" differs from its skin key "_vip_gold", so the skin lookup does
        // not use the id.
        var aVipGold = syncLock.MakeNewAchievement(
            "vip",
            LangLocalizer.Loc("skin.buypremium"),
            () => true,
            "Default");
        achievements.Add(aVipGold);
        connectWithSkin("_vip_gold", aVipGold);
        // Activating VIP calls TryAchieving, and the always-true condition then lets it unlock.
        VipManager.Instance.OnActiveVip += () =>
        {
            aVipGold.TryAchieving();
        };
        // Deactivation relocks the entry through the RelockableAchievement cast, so its unlocked
        // state follows the VIP status.
        VipManager.Instance.OnDeactiveVip += () =>
        {
            ((RelockableAchievement)aVipGold).Relock();
        };
        // The ratio mirrors the VIP flag as 1 or 0, and the text is always empty.
        aVipGold.RegisterRatioFunc(() => VipManager.Instance.enableVIP ? 1 : 0);
        aVipGold.RegisterRatioTextFunc(() => string.Empty);
        aVipGold.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));
        // This check runs once at registration, so the entry starts locked whenever VIP is off at
        // that moment, even if no OnDeactiveVip event is raised.
        if (!VipManager.Instance.enableVIP)
        {
            ((RelockableAchievement)aVipGold).Relock();
        }
    }
}
