/*
 * Checks the game framework end to end: each public static Body method is run by name through
 * GameRun.Isolated, and each Fact passes it a directory from GameRun.NewDataDir. Facts that hand
 * the same directory to two or three bodies in turn test persistence, since a later body sees only
 * what earlier ones saved there. Bodies that need the game call Play.Boot first and drive it with
 * Play.Do scripts, and their screen text, like the text Isolated returns, is searched with
 * Assert.Contains. The SceneTools helpers Go, Add, Set and Get build objects and write or read
 * component members named by string.
 */
using System;
using System.IO;
using System.Linq;
using HyperCasual;
using HyperCasual.Conditions;
using HyperCasual.StageSystem;
using HyperCasual.Storages;
using HyperCasual.UI;
using HyperCasual.User;
using HyperCasual.User.AchievementSystem;
using HyperCasual.User.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static SceneTools;
using Op = HyperCasual.Calculator.CompareOperation;

/// <summary>
/// The maker's framework (issue 5) and its parts for callers (jobs 7 and 14): stores, singletons,
/// settings objects, skins, achievements, login days, conditions and the UI parts.
/// </summary>
public class FrameworkTests
{
    /// <summary>
    /// Looks the skin up through the live SkinManager settings object on every call, so a body sees
    /// state changed since its last lookup and can compare the result by reference with
    /// GetSelectedSkin.
    /// </summary>
    static Skin CharacterSkin(string name)
    {
        return SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSkinGroup("Character").Skins.Find(s => s.Name == name);
    }

    // ------------------------------------------------------------------ achievements and skins

    [Fact]
    public void AnAchievementUnlocksItsSkinShowsThePopupAndStaysAfterRestart()
    {
        // One data directory serves both runs, so the second body boots with the skins and
        // achievements the first one saved.
        string dir = GameRun.NewDataDir();
        string first = GameRun.Isolated(typeof(FrameworkTests), nameof(HiddenButtonBody), dir);
        Assert.Contains("AddToPopup : findHiddenButton", first);
        string second = GameRun.Isolated(typeof(FrameworkTests), nameof(HiddenButtonAfterRestartBody), dir);
        // Loaded as achieved: no second popup.
        Assert.DoesNotContain("AddToPopup", second);
    }

    public static void HiddenButtonBody()
    {
        Play.Boot();
        // Checked before the tap, so the availability asserted later can only come from tapping
        // the logo.
        Assert.False(CharacterSkin("findHiddenButton").IsAvailable());
        // The ninja runs off about 3.8 s after the logo is tapped.
        Assert.Contains("textHeader: Skin unlocked", Play.Do("click TitleLogoButton", "wait 4.5", "screen"));
        Skin skin = CharacterSkin("findHiddenButton");
        Assert.True(skin.IsAvailable());
        Assert.True(skin.IsNew());
        // Back on the title the use-skin popup offers it; using it (after a video) selects it.
        Play.Do("click SkinButton", "click SkinCancelButton", "click UseSkinButton", "wait 1.5");
        // Assert.Same rather than Equal: the selected skin must be the very object the Character
        // group lists.
        Assert.Same(skin, SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSelectedSkin("Character"));
        Assert.True(skin.IsSelected);
        Assert.False(skin.IsNew());
        Play.NoExceptions();
    }

    public static void HiddenButtonAfterRestartBody()
    {
        Play.Boot();
        Skin skin = CharacterSkin("findHiddenButton");
        Assert.True(skin.IsAvailable());
        Assert.Same(skin, SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSelectedSkin("Character"));
        // A skin that was never unlocked stays locked after loading, so loading does not simply
        // mark every skin available.
        Assert.False(CharacterSkin("champion").IsAvailable());
        Play.NoExceptions();
    }

    // ------------------------------------------------------------------ login days

    const string UserStore = "__HyperCommonUserData";

    /// <summary>
    /// Writes into the common user store a last login at local midnight daysAgo days before today,
    /// as DateTime.ToBinary, so the next boot measures its gap from there; daysAgo 1 is yesterday,
    /// 3 leaves two days without a login.
    /// </summary>
    static void SetLastLogin(int daysAgo)
    {
        KeyValueStore.Get(UserStore).Set("lastLoginDay", DateTime.Now.Date.AddDays(-daysAgo).ToBinary());
    }

    [Fact]
    public void LoginDaysCountTheFirstDayAndTheStreakResetsAfterAGap()
    {
        string dir = GameRun.NewDataDir();
        GameRun.Isolated(typeof(FrameworkTests), nameof(FirstLoginBody), dir);
        // Each run boots against the same directory, so every run after the first sees the last
        // login its predecessor rewound with SetLastLogin.
        string second = GameRun.Isolated(typeof(FrameworkTests), nameof(NextDayLoginBody), dir);
        // The second login day earns "loginTommorow" and its skin.
        Assert.Contains("AddToPopup : loginTommorow", second);
        string third = GameRun.Isolated(typeof(FrameworkTests), nameof(AfterGapLoginBody), dir);
        // loginTommorow was achieved in the second run and, as AfterGapLoginBody checks, stays
        // unlocked, so the third run shows no popup for it although its streak restarts.
        Assert.DoesNotContain("AddToPopup : loginTommorow", third);
    }

    public static void FirstLoginBody()
    {
        Play.Boot();
        var user = SettingsObject<UserDataManager>.Instance;
        Assert.Equal(1, user.GetTotalLoginDays());
        Assert.Equal(1, user.GetContinuousLoginDays());
        Assert.False(CharacterSkin("loginTommorow").IsAvailable());
        // Rewinds the stored last login to yesterday so the next run, though on the same real day,
        // counts as the following day.
        SetLastLogin(1);
    }

    public static void NextDayLoginBody()
    {
        Play.Boot();
        var user = SettingsObject<UserDataManager>.Instance;
        Assert.Equal(2, user.GetTotalLoginDays());
        Assert.Equal(2, user.GetContinuousLoginDays());
        // The two-day streak unlocks loginTommorow during this boot.
        Assert.True(CharacterSkin("loginTommorow").IsAvailable());
        // Three days back skips two days, so the next boot must count a third total day but
        // restart the streak at 1.
        SetLastLogin(3);
    }

    public static void AfterGapLoginBody()
    {
        Play.Boot();
        var user = SettingsObject<UserDataManager>.Instance;
        Assert.Equal(3, user.GetTotalLoginDays());
        Assert.Equal(1, user.GetContinuousLoginDays());
        // Once unlocked the skin stays available even though the streak that earned it is broken.
        Assert.True(CharacterSkin("loginTommorow").IsAvailable());
    }

    // ------------------------------------------------------------------ key-value store

    [Fact]
    public void KeyValueStoreKeepsValuesAndTypesAcrossRestartAndWritesAsAsked()
    {
        // The write body runs first and the read body second on the same directory, so every read
        // checks what actually reached the disk.
        string dir = GameRun.NewDataDir();
        GameRun.Isolated(typeof(FrameworkTests), nameof(StoreWriteBody), dir);
        GameRun.Isolated(typeof(FrameworkTests), nameof(StoreReadBody), dir);
    }

    static string StoreFileText(string name)
    {
        // Matches files whose names begin with the store name at any depth under
        // persistentDataPath; Single throws unless exactly one exists, so the check also fails if
        // the store wrote nothing or several files.
        string file = Directory.GetFiles(Application.persistentDataPath, name + "*", SearchOption.AllDirectories).Single();
        return File.ReadAllText(file);
    }

    public static void StoreWriteBody()
    {
        var store = KeyValueStore.Get("probe");
        Assert.Same(store, KeyValueStore.Get("probe"));
        Assert.Same(store, KeyValueStore.Repo.Get("probe"));
        store.Set("count", 5);
        // A subclass saved as its base type (no parameterless constructor, inherited private field).
        var ordered = new OrderedAchievement("k", "g", "d", () => true);
        // Registered behind null and then achieved; StoreReadBody expects it back as an
        // OrderedAchievement that is achieved and not locked.
        ordered.RegisterToLast(null);
        Assert.True(ordered.TryAchieving());
        // The type argument is the base class, so reading it back as OrderedAchievement needs the
        // stored value to keep its runtime type; the ScoreSet stored as object tests the same.
        store.Set<Achievement>("achievement", ordered);
        store.Set<object>("score", new ScoreSet { bestScore = 7 });
        // Set and then Remove: the read body asserts the key is absent after the restart, so a
        // removal must reach the file too.
        store.Set("gone", 1);
        store.Remove("gone");
        // Inside the scope nothing is written yet; after it, everything at once.
        store.SetMultiKeysScope(() =>
        {
            store.Set("m1", 1);
            store.Set("m2", 2);
            Assert.DoesNotContain("m1", StoreFileText("probe"));
        });
        Assert.Contains("m2", StoreFileText("probe"));

        var manual = KeyValueStore.Get("manual");
        // With AutoSave off only the explicit Save writes: kept is saved, while lost stays in
        // memory and is gone after the restart.
        manual.AutoSave = false;
        manual.Set("kept", 1);
        manual.Save();
        manual.Set("lost", 2);
    }

    public static void StoreReadBody()
    {
        var store = KeyValueStore.Get("probe");
        Assert.Equal(5, store.GetInt("count"));
        var achievement = Assert.IsType<OrderedAchievement>(store.Get<Achievement>("achievement"));
        Assert.True(achievement.IsAchieved);
        Assert.False(achievement.IsLocked);
        Assert.Equal(7, Assert.IsType<ScoreSet>(store.Get<object>("score")).bestScore);
        Assert.False(store.HasKey("gone"));
        Assert.Equal(2, store.GetInt("m2"));
        // Missing keys give null for a string and the given fallback for int and float, without
        // throwing.
        Assert.Null(store.Get<string>("absent"));
        Assert.Equal(9, store.GetInt("absent", 9));
        Assert.Equal(1.5f, store.GetFloat("absent", 1.5f));

        var manual = KeyValueStore.Get("manual");
        Assert.True(manual.HasKey("kept"));
        Assert.False(manual.HasKey("lost"));
    }

    // ------------------------------------------------------------------ singletons and settings objects

    /// <summary>Counts its Init calls and leaves IsInitialized alone, so only SettingsObject guards.</summary>
    public class CountingSettings : SettingsObject<CountingSettings>, IInitializable
    {
        /// <summary>
        /// Number of Init calls on this asset; SingletonBody expects exactly 1 after two reads of
        /// Instance.
        /// </summary>
        public int inits;

        /// <summary>
        /// Only counts, and since it never sets IsInitialized, any guard against a second call has
        /// to come from SettingsObject itself.
        /// </summary>
        public void Init()
        {
            inits++;
        }
    }

    [Fact]
    public void SingletonsAreFoundInactiveBeforeAwakeAndSettingsObjectsInitOnce()
    {
        GameRun.Isolated(typeof(FrameworkTests), nameof(SingletonBody), GameRun.NewDataDir());
    }

    public static void SingletonBody()
    {
        // An inactive object has had no Awake, yet Instance finds it.
        var go = new GameObject("Selector");
        go.SetActive(false);
        var selector = go.AddComponent<SkinSelector>();
        Assert.Same(selector, SkinSelector.Instance);
        // A second copy wakes but stays idle: only the instance gets AwakeValidly (an event system).
        new GameObject("Copy").AddComponent<SkinSelector>();
        // No EventSystem yet: the copy's Awake made none, and the inactive instance has not woken.
        Assert.Null(UnityEngine.Object.FindObjectOfType<EventSystem>());
        Assert.Same(selector, SkinSelector.Instance);
        go.SetActive(true);
        // Activating the instance runs its Awake, which creates the EventSystem; 15 is the drag
        // threshold the test expects it to set.
        Assert.Equal(15, UnityEngine.Object.FindObjectOfType<EventSystem>().pixelDragThreshold);

        // The shipped asset is the instance; Init runs once however often it is read.
        var asset = ScriptableObject.CreateInstance<CountingSettings>();
        // Registers the asset under the type's name, so SettingsObject's lookup returns it instead
        // of making a new instance.
        Resources.Register(nameof(CountingSettings), asset);
        Assert.Same(asset, SettingsObject<CountingSettings>.Instance);
        Assert.Same(asset, SettingsObject<CountingSettings>.Instance);
        Assert.Equal(1, asset.inits);
        // Without an asset a fresh instance is kept and initialised once (one login recorded).
        var user = SettingsObject<UserDataManager>.Instance;
        Assert.Same(user, SettingsObject<UserDataManager>.Instance);
        Assert.True(user.IsInitialized);
        Assert.Equal(1, user.GetTotalLoginDays());
    }

    // ------------------------------------------------------------------ calculator and conditions

    [Fact]
    public void CalculatorComparesAOpBForIntFloatAndTimeSpan()
    {
        // For each operation: (1 op 2, 2 op 2, 3 op 2) and its mark.
        var table = new (Op op, bool less, bool equal, bool greater, string mark)[]
        {
            (Op.Equal, false, true, false, "=="),
            (Op.NotEqual, true, false, true, "!="),
            (Op.Greater, false, false, true, ">"),
            (Op.Less, true, false, false, "<"),
            (Op.GreaterThanOrEqualTo, false, true, true, ">="),
            (Op.LessThanOrEqualTo, true, true, false, "<="),
        };
        // Each row lists the results of 1, 2 and 3 compared with 2; the float and TimeSpan lines
        // use 0.5, 1.5, 2.5 against 1.5 and 1, 2, 3 minutes against 2, so the same three cases
        // share one row.
        foreach (var row in table)
        {
            var expected = new[] { row.less, row.equal, row.greater };
            for (int i = 0; i < 3; i++)
            {
                // Calculate(a, op, b) reads as a op b: for Greater with i = 2 it is 3 > 2, true,
                // matching the row's greater column.
                Assert.Equal(expected[i], Calculator.Calculate(1 + i, row.op, 2));
                Assert.Equal(expected[i], Calculator.Calculate(0.5f + i, row.op, 1.5f));
                Assert.Equal(expected[i], Calculator.Calculate(TimeSpan.FromMinutes(1 + i), row.op, TimeSpan.FromMinutes(2)));
            }
            Assert.Equal(row.mark, Calculator.ToMarkString(row.op));
        }
    }

    [Fact]
    public void ConditionsCompareUserDataAndTimeAndCombine()
    {
        // Same directory for both bodies, so the restart body sees the play count the first one
        // recorded.
        string dir = GameRun.NewDataDir();
        GameRun.Isolated(typeof(FrameworkTests), nameof(ConditionBody), dir);
        GameRun.Isolated(typeof(FrameworkTests), nameof(ConditionAfterRestartBody), dir);
    }

    public static void ConditionBody()
    {
        // After this both counts, since install and since opening, equal 2, as the
        // PlayCountFromOpen(2, Equal) check confirms.
        SettingsObject<UserDataManager>.Instance.IncrementGamePlayCount(2);
        // Without an operator the comparison is count <= value, as the ToString check below shows:
        // 2 <= 2 holds, 2 <= 1 fails, and with Greater 2 > 1 holds.
        Assert.True(ConditionFactory.PlayCountFromInstall(2).IsSatisfied());
        Assert.False(ConditionFactory.PlayCountFromInstall(1).IsSatisfied());
        Assert.True(ConditionFactory.PlayCountFromInstall(1, Op.Greater).IsSatisfied());
        Assert.True(ConditionFactory.PlayCountFromOpen(2, Op.Equal).IsSatisfied());
        // The time since install is far below an hour, so <= 3600 s holds and Greater fails.
        Assert.True(ConditionFactory.IntervalFromInstall(3600f).IsSatisfied());
        Assert.False(ConditionFactory.IntervalFromInstall(UnityTimeSpan.CreateFromTotalSeconds(3600f), Op.Greater).IsSatisfied());
        var afterASecond = ConditionFactory.IntervalFromOpen(1f, Op.Greater);
        Assert.False(afterASecond.IsSatisfied());
        // Advances the run 1.2 s, taking the time since opening past the 1 s limit.
        Engine.Run(1.2f);
        Assert.True(afterASecond.IsSatisfied());

        // A null entry does not make All fail, and Any with no conditions is not satisfied.
        Assert.True(ConditionFactory.All(ConditionFactory.Satisfied(), null).IsSatisfied());
        Assert.False(ConditionFactory.All(ConditionFactory.Satisfied(), ConditionFactory.NonSatisfied()).IsSatisfied());
        Assert.True(ConditionFactory.Any(ConditionFactory.NonSatisfied(), ConditionFactory.Satisfied()).IsSatisfied());
        Assert.False(ConditionFactory.Any().IsSatisfied());
        Assert.True(ConditionFactory.NonSatisfied().Not().IsSatisfied());
        // Probabilities 0 and 1 give fixed answers, so these checks do not depend on the random
        // draw.
        Assert.False(ConditionFactory.Probability(0f).IsSatisfied());
        Assert.True(ConditionFactory.Probability(1f).IsSatisfied());
        Assert.Equal("[CountCondition<=3]", ConditionFactory.PlayCountFromInstall(3).ToString());
        // Time limits print as a TimeSpan: 90 s shows as 00:01:30.
        Assert.Equal("[IntervalCondition>00:01:30]", ConditionFactory.IntervalFromInstall(90f, Op.Greater).ToString());
    }

    public static void ConditionAfterRestartBody()
    {
        // Games since install are kept; games of this run start again at 0.
        Assert.True(ConditionFactory.PlayCountFromInstall(2, Op.Equal).IsSatisfied());
        Assert.True(ConditionFactory.PlayCountFromOpen(0, Op.Equal).IsSatisfied());
    }

    // ------------------------------------------------------------------ stage scores

    [Fact]
    public void StageScoresCountPlaysKeepTheBestAndPersist()
    {
        string dir = GameRun.NewDataDir();
        // The restart body reads back the scores, the stored stage data and the user's game count
        // this body left.
        GameRun.Isolated(typeof(FrameworkTests), nameof(StageScoreBody), dir);
        GameRun.Isolated(typeof(FrameworkTests), nameof(StageScoreAfterRestartBody), dir);
    }

    public static void StageScoreBody()
    {
        var stages = new StageScoreManager("T");
        stages.StartStage(5);
        stages.Fail(5);
        // A start followed by its end counts one play.
        Assert.Equal(1, stages.GetScoreSet(5).playCount);
        stages.StartStage(5);
        Assert.True(stages.Success(5, 100, 1));
        // Success returns whether the score is a new best: 50 after a best of 100 is not, and this
        // one comes without a StartStage.
        Assert.False(stages.Success(5, 50, 0));
        stages.Success(3, 10, 0);
        var set = stages.GetScoreSet(5);
        // Three plays: start then fail, start then success, and the lone success, which still
        // counts one; both successes are clears, the best stays 100 and the last is the latest,
        // 50.
        Assert.Equal(3, set.playCount);
        Assert.Equal(2, set.clearCount);
        Assert.Equal(100, set.bestScore);
        Assert.Equal(50, set.lastScore);
        // LastClearStageID follows the latest clear (stage 3), MaxClearStageID the highest cleared
        // ID (5).
        Assert.Equal(3, stages.LastClearStageID);
        Assert.Equal(5, stages.MaxClearStageID);
        // Arbitrary data is stored under stage ID 250 and read back as a ScoreSet after the
        // restart.
        stages.SaveStageData(250, new ScoreSet { totalScore = 9 });

        var lower = StageScoreManagers.CreateLowerIsBetter("L");
        // With lower-is-better, Success(1, 100) reports no new best and 80 then counts as one, so
        // GetBestScore keeps 80.
        Assert.False(lower.Success(1, 100, 0));
        Assert.True(lower.Success(1, 80, 0));
        Assert.Equal(80, lower.GetBestScore(1));
        // The first clear of a record a start made is the best.
        lower.StartStage(2);
        lower.Success(2, 50, 0);
        Assert.Equal(50, lower.GetBestScore(2));
    }

    public static void StageScoreAfterRestartBody()
    {
        var stages = new StageScoreManager("T");
        Assert.Equal(100, stages.GetBestScore(5));
        Assert.Equal(3, stages.GetScoreSet(5).playCount);
        Assert.False(stages.HasScoreSet(7));
        // A stage with no record gives the fallback passed in, here -1.
        Assert.Equal(-1, stages.GetBestScore(7, -1));
        Assert.Equal(5, stages.MaxClearStageID);
        Assert.Equal(9, stages.LoadStageData<ScoreSet>(250).totalScore);
        // Every ended attempt (4 here, 3 in "L") reached the user's game count.
        Assert.Equal(7, SettingsObject<UserDataManager>.Instance.GetTotalGames());
    }

    // ------------------------------------------------------------------ ordered achievements

    [Fact]
    public void OrderedAchievementsUnlockInTurnAndPersist()
    {
        string dir = GameRun.NewDataDir();
        GameRun.Isolated(typeof(FrameworkTests), nameof(OrderedBody), dir);
        GameRun.Isolated(typeof(FrameworkTests), nameof(OrderedAfterRestartBody), dir);
    }

    public static void OrderedBody()
    {
        // The test treats the achievements made through one manager as a chain in the order they
        // are made: second is locked until first is achieved.
        var manager = OrderedAchievementManager.Get("chain");
        var first = manager.MakeNewAchievement("first", "1", () => true);
        var second = (OrderedAchievement)manager.MakeNewAchievement("second", "2", () => true);
        var third = manager.MakeNewAchievement("third", "3", () => false);
        // Fails although its condition is true, because first is not achieved yet and second is
        // still locked.
        Assert.False(second.TryAchieving());
        Assert.True(second.IsLocked);
        Assert.True(first.TryAchieving());
        Assert.False(second.IsLocked);
        // Tries every achievement: second's condition is true and it is now unlocked, while
        // third's condition is false.
        manager.CheckAllAchievement();
        Assert.True(second.IsAchieved);
        Assert.False(third.IsAchieved);
        // IsAchievedAllExceptFor(x) asks whether every other one is achieved: false for first,
        // since third is not, and true for third, since first and second are.
        Assert.False(manager.IsAchievedAllExceptFor(first));
        Assert.True(manager.IsAchievedAllExceptFor(third));
    }

    public static void OrderedAfterRestartBody()
    {
        var manager = OrderedAchievementManager.Get("chain");
        // Same names as before the restart, so each is matched to its stored state; only third's
        // condition changes, to true.
        var first = manager.MakeNewAchievement("first", "one", () => true);
        var second = manager.MakeNewAchievement("second", "2", () => true);
        var third = (OrderedAchievement)manager.MakeNewAchievement("third", "3", () => true);
        Assert.IsType<OrderedAchievement>(first);
        // A stored one takes the description and group given now.
        Assert.Equal("one", first.Description);
        Assert.Equal("OrderedDefault", first.GroupName);
        Assert.True(first.IsAchieved);
        Assert.True(second.IsAchieved);
        // Loading does not evaluate conditions: third stays unachieved until CheckAllAchievement
        // runs, though its condition is now true.
        Assert.False(third.IsAchieved);
        // Its predecessor was achieved before the restart: it is unlocked at once.
        manager.CheckAllAchievement();
        Assert.True(third.IsAchieved);
    }

    // ------------------------------------------------------------------ skin selector and gauge

    static RectTransform Rect(string name, Transform parent, Vector2 size, Vector2 pivot)
    {
        var rect = Go(name, parent).AddComponent<RectTransform>() as RectTransform;
        rect.sizeDelta = size;
        rect.pivot = pivot;
        return rect;
    }

    /// <summary>
    /// A 200 x 20 background holding a bar of the same size whose pivot, as GaugeBody shows, sets
    /// the edge the bar fills from; the bar and label are wired into the gauge by member name.
    /// </summary>
    static Gauge NewGauge(string name, Transform parent, Vector2 pivot)
    {
        var back = Rect(name, parent, new Vector2(200, 20), new Vector2(0.5f, 0.5f));
        var gauge = back.gameObject.AddComponent<Gauge>();
        Set(gauge, "bar", Rect("Bar", back, new Vector2(200, 20), pivot));
        Set(gauge, "label", Add<Text>("Label", back));
        return gauge;
    }

    /// <summary>
    /// Reads the bar's current width, the size SetRatio changes when the bar's x pivot is at the
    /// left or right edge.
    /// </summary>
    static float BarWidth(Gauge gauge)
    {
        return ((RectTransform)Get(gauge, "bar")).sizeDelta.x;
    }

    [Fact]
    public void SkinSelectorListsSkinsSelectsAvailableOnesAndExplainsLockedOnes()
    {
        GameRun.Isolated(typeof(FrameworkTests), nameof(SkinSelectorBody), GameRun.NewDataDir());
    }

    public static void SkinSelectorBody()
    {
        Play.Boot();
        // The selector as a scene would hold it: group and skin item prefabs, a gauge, a dialog.
        var root = new GameObject("SkinSelector");
        var selector = root.AddComponent<SkinSelector>();
        var groups = Rect("Groups", root.transform, new Vector2(300, 50), new Vector2(0.5f, 0.5f));
        var skins = Rect("Skins", root.transform, new Vector2(300, 300), new Vector2(0.5f, 0.5f));
        Set(selector, "skinGroupsContent", groups);
        Set(selector, "skinsContent", skins);
        var groupItem = Go("GroupItem");
        var groupButton = groupItem.AddComponent<Button>();
        groupItem.AddComponent<Image>();
        var groupComponent = groupItem.AddComponent<SkinGroupItem>();
        Set(groupComponent, "button", groupButton);
        Set(groupComponent, "label", Add<Text>("Label", groupItem.transform));
        // Made a prefab so the selector can create copies under Groups and Skins, as the child
        // counts checked below show.
        Engine.MakePrefab(groupItem);
        Set(selector, "skinGroupItemprefab", groupItem);
        var skinItem = Go("SkinItem");
        var thumbnail = Add<Image>("Thumbnail", skinItem.transform).gameObject.AddComponent<Button>();
        var item = skinItem.AddComponent<SkinItem>();
        Set(item, "thumbnail", thumbnail);
        Set(item, "selectedMark", Go("Selected", skinItem.transform));
        Set(item, "newMark", Go("New", skinItem.transform));
        Engine.MakePrefab(skinItem);
        Set(selector, "skinItemPrefab", skinItem);
        var gauge = NewGauge("Gauge", root.transform, new Vector2(0, 0.5f));
        Set(selector, "skinsGauge", gauge);
        var dialog = Go("Dialog", root.transform).AddComponent<SkinSelectorDialog>();
        Set(dialog, "thumbnail", Add<Image>("DialogThumbnail", dialog.transform));
        Set(dialog, "label", Add<Text>("DialogLabel", dialog.transform));
        var dialogGauge = NewGauge("DialogGauge", dialog.transform, new Vector2(0, 0.5f));
        Set(dialog, "gauge", dialogGauge);
        Set(selector, "dialog", dialog);
        var achievementText = Add<Text>("AchievementText", root.transform);
        Set(selector, "achievementText", achievementText);
        var scroll = Add<ScrollRect>("Scroll", root.transform);
        scroll.horizontal = false;
        Set(selector, "scroll", scroll);

        // Unlocks findHiddenButton as in HiddenButtonBody, so two skins are available when the
        // selector is shown.
        Play.Do("click TitleLogoButton", "wait 4.5");
        selector.Show();
        Engine.Frame();
        // Showing the selector leaves the dialog hidden until a skin is clicked.
        Assert.False(dialog.gameObject.activeSelf);
        int count = SceneBuilder.CharacterSkins.Length;
        Assert.Equal("Character", groups.GetChild(0).GetComponentInChildren<Text>().text);
        // One skin item per character skin, in SceneBuilder.CharacterSkins order, which ItemOf
        // relies on.
        Assert.Equal(count, skins.childCount);
        // The selected first skin is scrolled into view: the top of a vertical list.
        Assert.Equal(new Vector2(0, 1), scroll.normalizedPosition);
        // "default" and the unlocked "findHiddenButton" are available.
        Assert.Equal("2/" + count, ((Text)Get(gauge, "label")).text);
        // The gauge fills from its left pivot by available over total: with, say, 8 skins, 200 * 2
        // / 8 = 50 px, compared to 3 decimals.
        Assert.Equal(200f * 2 / count, BarWidth(gauge), 3);
        SkinItem ItemOf(string name) => skins.GetChild(Array.IndexOf(SceneBuilder.CharacterSkins, name)).GetComponent<SkinItem>();
        bool Active(SkinItem i, string mark) => ((GameObject)Get(i, mark)).activeSelf;

        // A locked skin opens the dialog with what unlocks it and the progress; nothing selected.
        Skin champion = CharacterSkin("champion");
        ItemOf("champion").OnClickButton();
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal(champion.GetAchievementText(), ((Text)Get(dialog, "label")).text);
        Assert.Equal(champion.GetAchievementText(), achievementText.text);
        // Progress toward champion's unlock is 0 of 1, so its bar has width 0.
        Assert.Equal("0 / 1", ((Text)Get(dialogGauge, "label")).text);
        Assert.Equal(0f, BarWidth(dialogGauge));
        Assert.False(champion.IsSelected);

        // The new available skin is marked new; clicking selects it and moves the mark.
        var ninja = ItemOf("findHiddenButton");
        Assert.True(Active(ninja, "newMark"));
        Assert.True(Active(ItemOf("default"), "selectedMark"));
        ninja.OnClickButton();
        Assert.True(Active(ninja, "selectedMark"));
        Assert.False(Active(ninja, "newMark"));
        Assert.False(Active(ItemOf("default"), "selectedMark"));
        Assert.True(CharacterSkin("findHiddenButton").IsSelected);
        // A long press shows the dialog for any skin; the default skin needs nothing, so no gauge.
        ItemOf("default").OnLongPressButton();
        Assert.False(dialogGauge.gameObject.activeSelf);
        Play.NoExceptions();
    }

    [Fact]
    public void GaugeFillsAlongItsPivotEdgeAndClamps()
    {
        GameRun.Isolated(typeof(FrameworkTests), nameof(GaugeBody), GameRun.NewDataDir());
    }

    public static void GaugeBody()
    {
        var right = NewGauge("Right", null, new Vector2(1, 0.5f));
        // Pivot x 1 fills from the right edge: 0.25 of the 200 px background is 50 px.
        right.SetRatio(0.25f);
        Assert.Equal(50f, BarWidth(right));
        // Ratios above 1 clamp: 1.3 reads back as 1 and the bar is the full 200 px.
        right.SetRatio(1.3f);
        Assert.Equal(1f, right.GetRatio());
        Assert.Equal(200f, BarWidth(right));
        var bottom = NewGauge("Bottom", null, new Vector2(0.5f, 0));
        // Pivot y 0 scales the height instead: 0.5 of 20 is 10, and the width stays 200.
        bottom.SetRatio(0.5f);
        Assert.Equal(10f, ((RectTransform)Get(bottom, "bar")).sizeDelta.y);
        Assert.Equal(200f, BarWidth(bottom));
        var centre = NewGauge("Centre", null, new Vector2(0.5f, 0.5f));
        // A centred pivot is at no edge, so the bar keeps its full 200 x 20 size.
        centre.SetRatio(0.5f);
        Assert.Equal(new Vector2(200, 20), ((RectTransform)Get(centre, "bar")).sizeDelta);
        right.SetLabel("3/4");
        Assert.Equal("3/4", ((Text)Get(right, "label")).text);
    }

    // ------------------------------------------------------------------ long press, safe area, grid

    [Fact]
    public void LongPressFiresOnceAfterASecondHeldAndNotOnAShortPress()
    {
        GameRun.Isolated(typeof(FrameworkTests), nameof(LongPressBody), GameRun.NewDataDir());
    }

    public static void LongPressBody()
    {
        var go = new GameObject("Skin");
        var press = go.AddComponent<LongPressButton>();
        // The test expects adding LongPressButton to bring a Button with it.
        Assert.NotNull(go.GetComponent<Button>());
        int fired = 0;
        press.onLongPress.AddListener(() => fired++);
        var data = new PointerEventData(EventSystem.current);
        // Events go straight to the object through ExecuteEvents, as an EventSystem would send
        // them.
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        Engine.Run(0.5f);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        // Released after 0.5 s and then left for 1.5 s: a press shorter than a second never fires,
        // even later.
        Engine.Run(1.5f);
        Assert.Equal(0, fired);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        Engine.Run(0.9f);
        Assert.Equal(0, fired);
        // 0.9 s held is still short; 0.2 s more makes 1.1 s, past the second, and it fires once.
        Engine.Run(0.2f);
        Assert.Equal(1, fired);
        // Held 2 s longer with no release, it still does not fire again.
        Engine.Run(2f);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void SafeAreaBoundsKeepAnchorsInsideTheSafeArea()
    {
        GameRun.Isolated(typeof(FrameworkTests), nameof(SafeAreaBody), GameRun.NewDataDir());
    }

    public static void SafeAreaBody()
    {
        var go = new GameObject("Panel");
        var rect = go.AddComponent<RectTransform>() as RectTransform;
        rect.anchorMin = new Vector2(-0.2f, 0.1f);
        rect.anchorMax = new Vector2(0.5f, 1.3f);
        go.AddComponent<SafeAreaBounds>();
        go.AddComponent<SafeAreaViewer>();
        Engine.Frame();
        // The anchors are clamped into the safe area, here all of 0..1: -0.2 becomes 0 and 1.3
        // becomes 1, while 0.1 and 0.5 stay as they are.
        Assert.Equal(new Vector2(0f, 0.1f), rect.anchorMin);
        Assert.Equal(new Vector2(0.5f, 1f), rect.anchorMax);
    }

    [Fact]
    public void ResizedGridFitsCellsToTheBoxKeepingTheirAspect()
    {
        GameRun.Isolated(typeof(FrameworkTests), nameof(GridBody), GameRun.NewDataDir());
    }

    public static void GridBody()
    {
        var box = new GameObject("Grid").AddComponent<RectTransform>() as RectTransform;
        box.sizeDelta = new Vector2(500, 400);
        var grid = box.gameObject.AddComponent<ResizedGridLayoutGroup>();
        // Horizontal padding of 10 + 10 leaves 480 px of the 500 px width; the top and bottom
        // padding are 0.
        grid.padding = new RectOffset(10, 10, 0, 0);
        grid.spacing = new Vector2(10, 20);
        grid.cellSize = new Vector2(100, 150);
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        grid.constraintCount = 3;
        for (int i = 0; i < 4; i++)
        {
            Go("Cell" + i, box).AddComponent<RectTransform>();
        }
        // One frame runs the resize and the grid layout, both checked below.
        Engine.Frame();
        // Three columns with two 10 px gaps share 480 - 20 = 460 px, so 460 / 3 ≈ 153.33 each; the
        // 100 x 150 aspect gives 153.33 * 1.5 = 230 high.
        Assert.Equal(460f / 3, grid.cellSize.x, 3);
        Assert.Equal(230f, grid.cellSize.y, 3);
        // The cells are laid out with that size: the fourth starts the second row.
        var fourth = (RectTransform)box.GetChild(3);
        Assert.Equal(460f / 3, fourth.sizeDelta.x, 3);
        // Child 3 is in row 3 / 3 = 1, so its centre is at -(0 + 1 * (230 + 20) + 230 * 0.5); 115
        // is half a cell for the child's default centre pivot.
        Assert.Equal(-(230f + 20f + 115f), fourth.anchoredPosition.y, 3);

        // A resized box resizes the cells; a fixed row count fits the height.
        grid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        grid.constraintCount = 2;
        box.sizeDelta = new Vector2(500, 220);
        Engine.Frame();
        // Two rows with one 20 px gap share the 220 px height, (220 - 20) / 2 = 100, and the width
        // follows the current aspect, 100 * 153.33 / 230 ≈ 66.67.
        Assert.Equal(100f, grid.cellSize.y, 3);
        Assert.Equal(100f * (460f / 3) / 230f, grid.cellSize.x, 3);
    }

    // ------------------------------------------------------------------ notification JSON, skybox

    [Fact]
    public void NotificationJsonArrayWritesAndReadsRealJson()
    {
        GameRun.Isolated(typeof(FrameworkTests), nameof(JsonBody), GameRun.NewDataDir());
    }

    public static void JsonBody()
    {
        var array = new UTNotifications.JSONArray();
        // The quotes and the line break must come out escaped for System.Text.Json to parse the
        // text below.
        array.Add("a \"quoted\" line\n");
        // Setting index 5 of a one-item array appends, as Count 3 and array[1] show; the string
        // key appends too.
        array[5] = "second";
        array["key"] = "third";
        Assert.Equal(3, array.Count);
        Assert.Equal("second", array[1].Value);
        // Reading past the end gives an empty node rather than throwing.
        Assert.Equal(0, array[9].Count);
        // Checks both the compact form and the form indented with two spaces.
        foreach (string text in new[] { array.ToString(), array.ToString("  ") })
        {
            using (var document = System.Text.Json.JsonDocument.Parse(text))
            {
                var items = document.RootElement.EnumerateArray().Select(e => e.GetString()).ToArray();
                Assert.Equal(new[] { "a \"quoted\" line\n", "second", "third" }, items);
            }
        }
        var parsed = UTNotifications.JSON.Parse("[1, \"x\", [2, 3]]");
        var inner = Assert.IsType<UTNotifications.JSONArray>(parsed[2]);
        Assert.Equal(2, inner.Count);
        Assert.Equal("x", parsed[1].Value);
        // Remove by index hands back the removed node, leaving 1 and "x".
        Assert.Same(inner, parsed.Remove(2));
        Assert.Equal(2, parsed.Count);
        var bytes = new MemoryStream();
        parsed.Serialize(new BinaryWriter(bytes));
        // The binary form starts with the array tag byte, followed by the element count as an
        // Int32 at offset 1 (2 here).
        Assert.Equal((byte)UTNotifications.JSONBinaryTag.Array, bytes.ToArray()[0]);
        Assert.Equal(2, BitConverter.ToInt32(bytes.ToArray(), 1));
    }

    [Fact]
    public void SkyboxGeneratorSavesRealJpegsOfEachFace()
    {
        GameRun.Isolated(typeof(FrameworkTests), nameof(SkyboxBody), GameRun.NewDataDir());
    }

    public static void SkyboxBody()
    {
        string folder = Application.dataPath + "/Gem/Textures/Skybox";
        // Old output is removed first, so the file count below sees only what this run writes.
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        var generator = new GameObject("Skybox").AddComponent<GenerateSkybox>();
        generator.Generate();
        Engine.Frame();
        var files = Directory.GetFiles(folder, "*.jpg").Select(Path.GetFileName).OrderBy(f => f).ToArray();
        Assert.Equal(12, files.Length);
        Assert.Contains("skybox_top.jpg", files);
        Assert.Contains("skybox_top_wb.jpg", files);
        foreach (string file in files)
        {
            byte[] jpeg = File.ReadAllBytes(Path.Combine(folder, file));
            // Start and end of image markers, and a baseline frame of 512 x 512.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
            Assert.Equal(new byte[] { 0xFF, 0xD9 }, jpeg.Skip(jpeg.Length - 2));
            // The search stops at length - 9 so that frame + 8 stays in range; First throws if no
            // SOF0 marker (FF C0), the baseline frame header, is found.
            int frame = Enumerable.Range(2, jpeg.Length - 10).First(i => jpeg[i] == 0xFF && jpeg[i + 1] == 0xC0);
            // After the marker come a 2-byte length and a 1-byte precision, so bytes 5-6 hold the
            // big-endian height and bytes 7-8 the width.
            Assert.Equal(512, jpeg[frame + 5] << 8 | jpeg[frame + 6]);
            Assert.Equal(512, jpeg[frame + 7] << 8 | jpeg[frame + 8]);
        }
        // The cameras are removed again.
        Assert.Equal(0, generator.transform.childCount);
        // Removes the output again so later runs start without it.
        Directory.Delete(folder, true);
    }
}
