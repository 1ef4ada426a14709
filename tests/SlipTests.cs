using System.Collections.Generic;
using System.Linq;
using HyperCasual;
using HyperCasual.Storages;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The rules that the eight slips of issue 9 broke, each seen in a run of the start's scene.
/// </summary>
public class SlipTests
{
    static HyperCasual.User.Skin CharacterSkin(string name)
    {
        return SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSkinGroup("Character").Skins.Find(s => s.Name == name);
    }

    [Fact]
    public void AWinCountsOnceAndTheKillThatReachesFiftyUnlocksItsSkin()
    {
        GameRun.Isolated(typeof(SlipTests), nameof(WinBody), MatchTests.OneOpponentDataDir());
    }

    public static void WinBody()
    {
        // 49 knock-outs stored from earlier play.
        KeyValueStore.Get("DefaultKVS").Set("totalKillCount", 49);
        MatchTests.StartMatch(withLife: true);
        Assert.False(CharacterSkin("KillTotal50").IsAvailable());

        // (7) The kill that raises the total to 50 (here: the one that wins) unlocks KillTotal50.
        MatchTests.KnockOutEnemies();
        Assert.Equal(50, ScoreManager.Instance.TotalKillCount);
        Assert.True(CharacterSkin("KillTotal50").IsAvailable());
        Assert.True(StateManager.Instance.NowStateIs(StateManager.Success));

        // (1) A first place counts once, also with double experience and a tournament reward.
        Play.Do("wait 4", "click DoubleExpButton", "wait 1.2");
        Assert.Equal(2 * ScoreManager.Instance.currentExp, ScoreManager.Instance.Exp);
        ScoreManager.Instance.AddRewardExp(10);
        Assert.Equal(1, ScoreManager.Instance.TopCount);
        Play.NoExceptions();
    }

    [Fact]
    public void ForwardInputIsSoftenedLikeSidewaysInput()
    {
        GameRun.Isolated(typeof(SlipTests), nameof(SoftenBody), MatchTests.OneOpponentDataDir());
    }

    /// <summary>(2) One movement step for a half push each way, from the same pose (no ball yet).</summary>
    public static void SoftenBody()
    {
        Play.Boot();
        Play.Do("click AcceptButton", "click PlayButton");
        var player = SceneBuilder.Player;
        var input = player.GetComponent<SwipeController>();
        Assert.Null(player.heldBall);
        Vector3 from = player.transform.position;
        Quaternion facing = player.transform.rotation;
        float Step(Vector3 direction)
        {
            player.initAttitude(from, facing);
            input.Direction = direction;
            player._FixedUpdate();
            return Vector3.Distance(from, player.transform.position);
        }
        float sideways = Step(new Vector3(0.5f, 0, 0));
        Assert.Equal(sideways, Step(new Vector3(0, 0, 0.5f)), 4);
        Assert.Equal(sideways, Step(new Vector3(0, 0, -0.5f)), 4);
        Play.NoExceptions();
    }

    [Fact]
    public void PooledTrailsAndEffectsGoBackToTheirPoolOnce()
    {
        GameRun.Isolated(typeof(SlipTests), nameof(PoolBody), MatchTests.OneOpponentDataDir());
    }

    /// <summary>Rents everything waiting in the pool (at least two: the pool makes more when empty).</summary>
    static List<T> Drain<T>(UniRx.Toolkit.ObjectPool<T> pool) where T : Component
    {
        var all = new List<T>();
        while (pool.Count > 0 || all.Count < 2)
        {
            all.Add(pool.Rent());
        }
        return all;
    }

    static void AssertOnceEach<T>(List<T> pooled, params T[] items)
    {
        Assert.True(pooled.Count == pooled.Distinct().Count(), typeof(T).Name + " in the pool twice");
        foreach (var item in items)
        {
            Assert.Contains(item, pooled);
        }
    }

    public static void PoolBody()
    {
        MatchTests.StartMatch();
        MatchTests.RollOff();
        Play.Do("wait 3");
        Assert.True(StateManager.Instance.NowStateIs(StateManager.Result));

        // (3) A trail rented several times (as models rent and cast off trails), then one in use
        // and one already back in the pool when Result ends.
        var trails = PoolManager.Instance.wheelTrailPool;
        var rentedTrails = Drain(trails);
        TrailForPool used = rentedTrails[0], back = rentedTrails[1];
        for (int i = 0; i < 3; i++)
        {
            used.Init(0, SceneBuilder.Player.transform, trails);
            used.CastOffTrail(0);
            Engine.Run(0.05f);
            Assert.Contains(used, Drain(trails));
        }
        back.Init(0, SceneBuilder.Player.transform, trails);
        back.CastOffTrail(0);

        // (4) An effect that has finished and one still playing when the title comes back.
        var effects = PoolManager.Instance.crashEffectPool;
        var rentedEffects = Drain(effects);
        ParticleForPool done = rentedEffects[0], playing = rentedEffects[1];
        done.Play(0, effects, null);
        playing.Play(100, effects, null);
        Engine.Run(0.05f);
        Assert.False(done.gameObject.activeSelf);

        Play.Do("wait 2", "click ContinueButton");
        Assert.True(StateManager.Instance.NowStateIs(StateManager.Title));
        AssertOnceEach(Drain(trails), used, back);
        AssertOnceEach(Drain(effects), done, playing);
        Play.NoExceptions();
    }

    [Fact]
    public void NewBallsStartAtTheirAnchorAndABounceReturnsItsEffect()
    {
        GameRun.Isolated(typeof(SlipTests), nameof(BallBody), MatchTests.OneOpponentDataDir(", \"enable_snowball_bounce\": true"));
    }

    public static void BallBody()
    {
        Play.Boot();
        // (6) Every frame of matching and countdown, each held ball is where its holder holds it.
        float worst = 0;
        int held = 0;
        System.Action check = () =>
        {
            foreach (var ball in Object.FindObjectsOfType<SnowBall>().Where(b => b.HolderAnchor != null))
            {
                held++;
                worst = Mathf.Max(worst, Vector3.Distance(ball.transform.position, ball.HolderAnchor.position));
            }
        };
        Engine.LateUpdated += check;
        Play.Do("click AcceptButton", "click PlayButton", "wait 1");
        Engine.LateUpdated -= check;
        Assert.True(held > 0);
        Assert.InRange(worst, 0f, 0.01f);

        // (5) Two balls of one size meet beyond the wall, away from the players: both bounce.
        var pool = PoolManager.Instance.snowballPool;
        var balls = new[] { pool.Rent(), pool.Rent() };
        for (int i = 0; i < 2; i++)
        {
            var anchor = new GameObject("BounceAnchor" + i).transform;
            anchor.position = new Vector3(i == 0 ? -1.5f : 1.5f, 0.6f, 12.5f);
            balls[i].Init(SceneBuilder.Player, anchor, 1f);
            balls[i].HolderAnchor = null;
            balls[i].AccelDirection = i == 0 ? Vector3.right : Vector3.left;
        }
        var before = Object.FindObjectsOfType<ParticleForPool>();
        Engine.Run(0.15f);
        var shown = Object.FindObjectsOfType<ParticleForPool>().Except(before).ToArray();
        Assert.Equal(2, shown.Length);
        Assert.All(shown, e => Assert.True(e.particles[0].isPlaying));
        Engine.Run(0.8f);
        Assert.All(shown, e => Assert.False(e.gameObject.activeSelf));
        Play.NoExceptions();
    }

    [Fact]
    public void ClosingTheRankUpAndUseSkinPopupsFadesTheirBlindOut()
    {
        GameRun.Isolated(typeof(SlipTests), nameof(PopupBody), MatchTests.OneOpponentDataDir());
    }

    /// <summary>(8) A win ranks up and unlocks the champion skin: both popups open on the title.</summary>
    public static void PopupBody()
    {
        MatchTests.StartMatch(withLife: true);
        MatchTests.KnockOutEnemies();
        Play.Do("wait 6", "click ContinueButton", "wait 3");
        var rankUpBlind = GameObject.Find("BlindForRankUpView").GetComponent<CanvasGroup>();
        Assert.Equal(1f, rankUpBlind.alpha, 2);
        Play.Do("click RankUpCloseButton", "wait 0.35");
        Assert.InRange(rankUpBlind.alpha, 0f, 0.3f);

        Play.Do("wait 0.7");
        var useSkinBlind = GameObject.Find("BlindForUseSkinPopup").GetComponent<CanvasGroup>();
        Assert.Equal(1f, useSkinBlind.alpha, 2);
        Play.Do("click UseSkinCloseButton", "wait 0.2");
        Assert.InRange(useSkinBlind.alpha, 0f, 0.3f);
        Play.NoExceptions();
    }
}
