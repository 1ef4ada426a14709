using System.Collections.Generic;
using System.Linq;
using HyperCasual;
using HyperCasual.Storages;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// A match and what follows it, played through the start's scene and commands (jobs 2-5), with
/// the timed state changes (issue 4) and the field's rules (issue 6).
/// </summary>
public class MatchTests
{
    /// <summary>Game time at which each state started, in order.</summary>
    static List<(string name, float time)> RecordStates()
    {
        var seen = new List<(string, float)>();
        foreach (var state in new[] { StateManager.Title, StateManager.Matching, StateManager.CountDown, StateManager.Game,
            StateManager.LosePlayer, StateManager.Success, StateManager.Result, StateManager.RouletteUI, StateManager.Back })
        {
            state.OnStart.Subscribe(_ => seen.Add((state.Name, Time.time)));
        }
        return seen;
    }

    static float Started(List<(string name, float time)> states, string name)
    {
        return states.Last(s => s.name == name).time;
    }

    /// <summary>
    /// Starts a match from the title (consent first) and runs until the Game state. With a life
    /// (the title's video), an opponent's stray hit can't end a match meant to be won.
    /// </summary>
    public static void StartMatch(bool withLife = false)
    {
        Play.Boot();
        Play.Do("click AcceptButton");
        if (withLife)
        {
            Play.Do("click PreviousRewardButton", "wait 1.2");
            Assert.Equal(1, SceneBuilder.Player.LifeCount);
        }
        Play.Do("click PlayButton", "wait 2.5");
        Assert.True(StateManager.Instance.NowStateIs(StateManager.Game));
    }

    /// <summary>
    /// Swipes away from the field's centre until the player has rolled off it (or was rescued).
    /// Short swipes: each release throws the ball, which keeps it from growing big.
    /// </summary>
    public static void RollOff()
    {
        var player = SceneBuilder.Player;
        int lives = player.LifeCount;
        for (int i = 0; i < 15 && StateManager.Instance.NowStateIs(StateManager.Game) && player.LifeCount == lives; i++)
        {
            Vector3 away = player.transform.position;
            away.y = 0;
            away = away.normalized * 150;
            Play.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "swipe {0:0} {1:0} 1", away.x, away.z));
        }
    }

    /// <summary>
    /// Hits opponents as the player's snowball does (SnowBall.OnHitPlayer), outward off the field,
    /// again each second while they are still in, until <paramref name="count"/> are out (at most 8 s).
    /// </summary>
    public static void KnockOutEnemies(int count = SceneBuilder.EnemyCount)
    {
        var player = SceneBuilder.Player;
        var targets = GameRuleController.Instance.ActiveEnemies.Take(count).ToArray();
        for (int i = 0; i < 8 && targets.Any(e => !e.isDead); i++)
        {
            // Hit again only once it has come to rest (on the ground or a wall), not in flight.
            foreach (var enemy in targets.Where(e => !e.isDead && e.transform.position.y > -1 && Mathf.Abs(e.GetComponent<Rigidbody>().velocity.y) < 0.5f))
            {
                Vector3 blown = enemy.transform.position;
                blown.y = 0;
                blown = blown.normalized;
                blown.y = 0.7f;
                enemy.OnHitBySnowBall(blown * 1500, 1f, player);
            }
            for (int f = 0; f < 60 && targets.Any(e => !e.isDead); f++)
            {
                Engine.Frame();
            }
        }
    }

    /// <summary>
    /// A new data folder whose remote config makes the first match one against a single opponent
    /// (the game's "small number at first"), plus the given settings; for rules where opponents
    /// only get in the way.
    /// </summary>
    public static string OneOpponentDataDir(string settings = "")
    {
        string dir = GameRun.NewDataDir();
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "remote-config.json"),
            "{\"enable_small_number_at_first\": true, \"number_of_people_at_fist\": 0" + settings + "}");
        return dir;
    }

    /// <summary>The rewarded videos the ad stand-in played to the end.</summary>
    static string[] Videos(string output)
    {
        return output.Split('\n').Where(line => line.StartsWith("Ad video: rewarded")).ToArray();
    }

    /// <summary>The states the start printed, in order (a repeated line, as from "screen", once).</summary>
    static string[] PrintedStates(string output)
    {
        var states = new List<string>();
        foreach (string line in output.Split('\n'))
        {
            if (line.StartsWith("state: ") && (states.Count == 0 || states[^1] != line.Substring(7)))
            {
                states.Add(line.Substring(7));
            }
        }
        return states.ToArray();
    }

    [Fact]
    public void AMatchGoesFromTitleThroughResultBackToTitle()
    {
        string output = GameRun.Isolated(typeof(MatchTests), nameof(MatchBody), GameRun.NewDataDir());
        Assert.Equal(new[] { "Title", "Matching", "CountDown", "Game", "Lose", "Result", "Back", "Title", "Matching", "CountDown" }, PrintedStates(output));
    }

    public static void MatchBody()
    {
        Play.Boot();
        var states = RecordStates();
        // A life (the title's video) rescues a player knocked off before its throw; a player blown
        // into the air gets its next ball once it lands.
        string matching = Play.Do("click AcceptButton", "click PreviousRewardButton", "wait 1.2", "click PlayButton", "screen");
        // Four opponents are matched, each with a name, shown over them from the countdown on.
        Assert.Equal(SceneBuilder.EnemyCount, GameRuleController.Instance.ActiveEnemies.Count);
        foreach (var enemy in GameRuleController.Instance.ActiveEnemies)
        {
            Assert.Contains("text: " + enemy.PlayerName, matching);
        }
        Play.Do("wait 2.5");

        // A swipe rolls the player and grows its snowball; the release throws it. (An opponent's
        // ball may break the held one first, or a wall stop the roll: then the next ball is tried.)
        var player = SceneBuilder.Player;
        Vector3 from = player.transform.position;
        SnowBall ball = null;
        float size = 0, grown = 0;
        bool thrown = false;
        Engine.LateUpdated += () =>
        {
            if (Input.GetMouseButton(0) && ball != null && player.heldBall == ball) grown = ball.Size;
            if (Input.GetMouseButtonUp(0) && ball != null) thrown = ball.owner == player && ball.HolderAnchor == null && ball.AccelDirection.sqrMagnitude > 0;
        };
        for (int i = 0; i < 40 && !(thrown && grown > size) && StateManager.Instance.NowStateIs(StateManager.Game); i++)
        {
            ball = player.heldBall;
            size = ball?.Size ?? 0;
            grown = 0;
            thrown = false;
            Play.Do(ball == null ? "wait 0.6" : "swipe 0 60 1");
        }
        Assert.True(thrown);
        Assert.True(grown > size);
        Assert.True(Vector3.Distance(from, player.transform.position) > 1f);

        // Rolling off the field loses, placed behind every opponent still in; the result follows.
        int place = 0, kills = -1;
        StateManager.LosePlayer.OnStart.Subscribe(_ => place = GameRuleController.Instance.ActiveEnemies.Count + 1);
        StateManager.Result.OnStart.Subscribe(_ => kills = ScoreManager.Instance.KillPerOneGame);
        RollOff();
        RollOff();
        Play.Do("wait 4");
        string result = Play.Do("screen");
        Assert.Contains("OrderHeaderText: " + ResultUI.NumToOrderText(place), result);
        Assert.Contains("ExpText: +" + ScoreManager.CalcExp(kills, place), result);
        Assert.Contains("KillCount:  x " + kills, result);
        Assert.Contains("playerName: " + SceneBuilder.Player.PlayerName, result);
        Assert.Contains("orderText: 1st", result);

        Play.Do("click ContinueButton");
        // Timed changes on the frame clock: countdown -> Game after 2 s, Lose -> Result after 1 s.
        Assert.InRange(Started(states, "Game") - Started(states, "CountDown"), 1.9f, 2.2f);
        Assert.InRange(Started(states, "Result") - Started(states, "Lose"), 0.99f, 1.05f);

        // The next match: a fresh ball (none left pending from the fall); the best size is kept.
        float best = ScoreManager.Instance.MaxSnowballSizeRate;
        Play.Do("click PlayButton", "wait 1");
        Assert.Equal(0.6f, player.heldBall.Size);
        Assert.Equal(best, ScoreManager.Instance.MaxSnowballSizeRate);
        Play.NoExceptions();
    }

    [Fact]
    public void OnTheMatchingScreenEveryoneJoinsUnharmedAndWaitingEnemiesRoamOnceTheMatchBegins()
    {
        string dir = GameRun.NewDataDir();
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "remote-config.json"), "{\"enable_matching_ui\": true}");
        string output = GameRun.Isolated(typeof(MatchTests), nameof(MatchingScreenBody), dir);
        Assert.Equal(new[] { "Title", "Matching", "CountDown", "Game", "Lose", "Result", "Back", "Title" }, PrintedStates(output));
    }

    public static void MatchingScreenBody()
    {
        Play.Boot();
        Play.Do("click AcceptButton", "click PlayButton");
        for (int i = 0; i < 600 && StateManager.Instance.NowStateIs(StateManager.Matching); i++)
        {
            Engine.Frame();
        }
        // The cards held the player and every opponent away from the field: all five go on.
        var enemies = GameRuleController.Instance.ActiveEnemies.ToArray();
        Assert.Equal(SceneBuilder.EnemyCount, enemies.Length);
        Assert.False(SceneBuilder.Player.isDead);
        Play.Do("wait 2.5");
        Assert.Equal("Game", Commands.CurrentState());
        // The opponents, started during matching, leave their opening wait once the match begins.
        var at = enemies.Select(e => e.transform.position).ToArray();
        Play.Do("wait 4");
        Assert.All(enemies.Select((e, i) => Vector3.Distance(at[i], e.transform.position)), moved => Assert.True(moved > 0.1f));

        int place = 0;
        StateManager.LosePlayer.OnStart.Subscribe(_ => place = GameRuleController.Instance.ActiveEnemies.Count + 1);
        RollOff();
        Play.Do("wait 4");
        Assert.Contains("OrderHeaderText: " + ResultUI.NumToOrderText(place), Play.Do("screen"));
        Play.Do("click ContinueButton", "wait 1");
        Play.NoExceptions();
    }

    [Fact]
    public void AWinGivesExperienceRankAndStatisticsThatOutlastARestart()
    {
        string dataDir = GameRun.NewDataDir();
        GameRun.Isolated(typeof(MatchTests), nameof(WinBody), dataDir);
        GameRun.Isolated(typeof(MatchTests), nameof(StatisticsAfterRestartBody), dataDir);
    }

    /// <summary>
    /// Asserts the statistics screen shows each line of one won match with this many knock-outs
    /// (label as localized, then value).
    /// </summary>
    public static void AssertStatistics(int kills)
    {
        string[] shown = Object.FindObjectsOfType<StatisticsElement>()
            .Select(e => string.Join(" ", e.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text))).ToArray();
        int exp = ScoreManager.CalcExp(kills, 1);
        var expected = new[]
        {
            ("common.rankdef", RankName(ScoreManager.Instance.GetRankFromExp(exp))), ("statistics.playcount", "1"),
            ("statistics.bestorder", "1"), ("statistics.victory", "1"), ("statistics.exp", exp.ToString()),
            ("statistics.totalkill", kills.ToString()), ("statistics.killperone", kills.ToString()),
        };
        foreach (var (key, value) in expected)
        {
            Assert.Contains(LangLocalizer.Loc(key) + " " + value, shown);
        }
    }

    static string RankName(int rank)
    {
        return RankIcons.Instance.LocalizedRankName(rank) + " " + RankIcons.Instance.partialRankFromRank(rank);
    }

    public static void WinBody()
    {
        StartMatch(withLife: true);
        var states = RecordStates();
        KnockOutEnemies();
        Assert.True(StateManager.Instance.NowStateIs(StateManager.Success));
        Play.Do("wait 3.5");
        // Success -> Result after 3 s.
        Assert.InRange(Started(states, "Result") - Started(states, "Success"), 2.99f, 3.05f);
        string result = Play.Do("screen");
        int kills = ScoreManager.Instance.KillPerOneGame;
        Assert.InRange(kills, 1, 4);
        int exp = ScoreManager.CalcExp(kills, 1);
        Assert.Contains("OrderHeaderText: 1st", result);
        Assert.Contains("KillCount:  x " + kills, result);
        Assert.Contains("ExpText: +" + exp, result);

        // Experience and rank, then the rank-up popup on the title.
        Assert.Equal(exp, ScoreManager.Instance.Exp);
        int rank = ScoreManager.Instance.Rank;
        Assert.True(rank > 0 && exp >= ScoreManager.Instance.GetTotalRequreExp(rank - 1) && exp < ScoreManager.Instance.GetTotalRequreExp(rank));
        Play.Do("wait 2", "click ContinueButton", "wait 3");
        Assert.Contains("RankName: " + RankName(rank), Play.Do("screen"));
        Play.Do("click RankUpCloseButton", "wait 1", "click OpenStatisticsButton", "wait 0.6");
        AssertStatistics(kills);
        KeyValueStore.Get("Test").Set("kills", kills);
        Play.NoExceptions();
    }

    public static void StatisticsAfterRestartBody()
    {
        Play.Boot();
        Play.Do("click OpenStatisticsButton", "wait 0.6");
        AssertStatistics(KeyValueStore.Get("Test").GetInt("kills"));
    }

    [Fact]
    public void ALifeFromTheTitleVideoRescuesAFallingPlayerOntoTheField()
    {
        string output = GameRun.Isolated(typeof(MatchTests), nameof(LifeBody), OneOpponentDataDir());
        Assert.Single(Videos(output));
    }

    public static void LifeBody()
    {
        Play.Boot();
        var player = SceneBuilder.Player;
        Play.Do("click AcceptButton", "click PreviousRewardButton", "wait 1.2");
        Assert.Equal(1, player.LifeCount);
        Assert.Contains("no active button", Play.Do("click PreviousRewardButton"));

        // Rolling off the field: the life is spent and the player is carried back onto it.
        Play.Do("click PlayButton", "wait 2.5");
        RollOff();
        Assert.Equal(0, player.LifeCount);
        // It lands on the field (the opponent may knock it away again afterwards).
        bool landed = false;
        for (int i = 0; i < 210 && !landed; i++)
        {
            Engine.Frame();
            Vector3 at = player.transform.position;
            landed = Mathf.Abs(at.x) < 15 && Mathf.Abs(at.z) < 15 && Mathf.Abs(at.y) < 0.3f;
        }
        Assert.True(landed, "rescued to " + player.transform.position);
        Assert.False(player.isDead, Commands.CurrentState());

        // The safe area is on the ground's top, inside its edges; a point inside keeps x and z.
        Vector3 far = FieldManager.Instance.GetSafeArea(new Vector3(40, -8, -40));
        Assert.Equal(0f, far.y, 3);
        Assert.True(far.x < 15 && far.x > 10 && far.z > -15 && far.z < -10, "safe area " + far);
        Vector3 inside = FieldManager.Instance.GetSafeArea(new Vector3(3, -8, -4));
        Assert.Equal(new Vector3(3, 0, -4), inside);

        // Out for good against the last opponent: the winner stands still from then on.
        RollOff();
        Play.Do("wait 3");
        Assert.True(player.isDead);
        Assert.Equal(Vector3.zero, GameRuleController.Instance.ActiveEnemies.Single().GetComponent<AIInputWrapper>().Direction);
        Play.NoExceptions();
    }

    [Fact]
    public void TheRouletteAfterTheResultGivesARewardAndSpinsAgain()
    {
        string dataDir = GameRun.NewDataDir();
        // Offers the roulette to every place (the default offers it to none below first).
        System.IO.File.WriteAllText(System.IO.Path.Combine(dataDir, "remote-config.json"), "{\"order_of_viewing_reward_within_this\": 10}");
        string output = GameRun.Isolated(typeof(MatchTests), nameof(RouletteBody), dataDir);
        // One rewarded video before the first spin, one before the re-spin.
        Assert.Equal(2, Videos(output).Length);
    }

    public static void RouletteBody()
    {
        StartMatch();
        RollOff();
        Play.Do("wait 4");
        var player = SceneBuilder.Player;
        Play.Do("click RewardRouletteButton", "wait 2");
        Assert.True(StateManager.Instance.NowStateIs(StateManager.RouletteUI));
        for (int spin = 0; spin < 2; spin++)
        {
            int lives = player.LifeCount, exp = ScoreManager.Instance.Exp;
            Assert.Equal("", Play.Do(spin == 0 ? "click StartSpinButton" : "click ReSpinButton", "wait 0.3"));
            // A second tap on the start button while it slides out spins no more.
            if (spin == 0) Assert.Contains("not interactable", Play.Do("click StartSpinButton"));
            Play.Do(spin == 0 ? "wait 8.3" : "wait 9.3");
            // The reward is either a life or the match's experience again (x2 .. x5).
            bool life = player.LifeCount == lives + 1;
            int added = ScoreManager.Instance.Exp - exp;
            Assert.True(life ^ added > 0, "life " + life + ", exp +" + added);
            Assert.True(life || added % ScoreManager.Instance.currentExp == 0);
            Play.Do("wait 1.6");
        }
        Play.Do("wait 1", "click EndButton");
        Assert.True(StateManager.Instance.NowStateIs(StateManager.Title));

        // A star played from world positions under a moved and scaled parent lands on the goal.
        var parent = SceneTools.Go("StarParent", null, new Vector3(100, 50, 0));
        parent.transform.localScale = Vector3.one * 2;
        var star = SceneTools.Add<StarAnimation>("Star", parent.transform);
        Vector3 goal = new Vector3(300, 400, 0), landed = Vector3.zero;
        star.OnComplete += () => landed = star.transform.position;
        star.Play(new Vector3(10, 20, 0), goal);
        Play.Do("wait 1");
        Assert.True(Vector3.Distance(goal, landed) < 0.01f, "landed at " + landed);
        Play.NoExceptions();
    }

    [Fact]
    public void EachPlayerStartsAtItsOwnSpawnPointAndArrowsPointAtOffScreenOpponents()
    {
        GameRun.Isolated(typeof(MatchTests), nameof(FieldBody), GameRun.NewDataDir());
    }

    static bool OnScreen(Vector3 world)
    {
        Vector3 p = SceneBuilder.Camera.WorldToScreenPoint(world);
        return p.z > 0 && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
    }

    public static void FieldBody()
    {
        Play.Boot();
        Play.Do("click AcceptButton", "click PlayButton");
        Assert.True(StateManager.Instance.NowStateIs(StateManager.CountDown));

        // One spawn point a player, the player's is index 0 of the shuffled points.
        var points = FieldManager.Instance.currentField.SpawnPoints;
        var enemies = GameRuleController.Instance.ActiveEnemies.ToArray();
        Vector3 flat(Vector3 v) => new Vector3(v.x, 0, v.z);
        Assert.Equal(flat(GameRuleController.Instance.SpawnPointForPlayer.position), flat(SceneBuilder.Player.transform.position));
        var used = new[] { SceneBuilder.Player }.Concat(enemies)
            .Select(p => System.Array.FindIndex(points, s => Vector3.Distance(flat(s.position), flat(p.transform.position)) <= 2.01f)).ToArray();
        Assert.DoesNotContain(-1, used);
        Assert.Equal(used.Length, used.Distinct().Count());
        // Shuffled: the points in field order would be 0, 1, 2, 3, 4 (1 chance in 6720 to repeat).
        Assert.NotEqual(new[] { 0, 1, 2, 3, 4 }, used);

        // Opponents placed on screen, off screen, and off screen but out of the match.
        var spots = new List<Vector3>();
        for (int x = -12; x <= 12; x += 6)
            for (int z = -12; z <= 12; z += 6)
                spots.Add(new Vector3(x, 0, z));
        var seen = spots.Where(OnScreen).ToArray();
        var unseen = spots.Where(p => !OnScreen(p) && !OnScreen(p + Vector3.down * 8)).ToArray();
        Assert.True(seen.Length > 0 && unseen.Length > 2);
        enemies[0].transform.position = seen[0];
        enemies[1].transform.position = unseen[0];
        enemies[2].transform.position = unseen[unseen.Length - 1];
        enemies[3].transform.position = unseen[1] + Vector3.down * 8;
        Engine.Run(0.1f);
        Assert.True(enemies[3].isDead);
        Assert.True(OnScreen(enemies[0].transform.position));

        // Two arrows show, each at the screen's edge in the direction of an off-screen opponent.
        var arrows = InGameUI.Instance.GetComponentsInChildren<DirectionGuide>(true)
            .Select(g => g.GetComponentsInChildren<UnityEngine.UI.Image>(true)[0]).Where(i => i.gameObject.activeInHierarchy).ToArray();
        Assert.Equal(2, arrows.Length);
        var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
        foreach (var arrow in arrows)
        {
            Vector2 at = arrow.transform.position;
            float edge = Mathf.Min(Mathf.Min(at.x, Screen.width - at.x), Mathf.Min(at.y, Screen.height - at.y));
            Assert.InRange(edge, 0f, 100f);
            Assert.Contains(enemies.Take(3), e =>
            {
                Vector3 s = SceneBuilder.Camera.WorldToScreenPoint(e.transform.position);
                Vector2 dir = new Vector2(s.x, s.y) - center;
                if (s.z < 0) dir = -dir;
                return !OnScreen(e.transform.position) && Vector2.Angle(dir, at - center) < 2f;
            });
        }
        Play.NoExceptions();
    }
}
