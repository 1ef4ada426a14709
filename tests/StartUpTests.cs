using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartUpTests
{
    /// <summary>
    /// Job 1: the title shows name, rank, lives and the tournament timer; a second start loads the
    /// stored name, progress and consent.
    /// </summary>
    [Fact]
    public void ASecondStartLoadsNameProgressAndConsentOntoTheTitle()
    {
        string data = GameRun.NewDataDir();
        string first = GameRun.Isolated(typeof(StartUpTests), nameof(FirstStartBody), data);
        string second = GameRun.Isolated(typeof(StartUpTests), nameof(SecondStartBody), data);
        string earned = Regex.Match(first, @"add exp : 0 -\(\d+\)> (\d+)").Groups[1].Value;
        Assert.NotEqual("", earned);
        Assert.Contains("exp after restart: " + earned, second);
        Assert.Contains("Consent: analytics activated", first);
        Assert.DoesNotContain("AcceptButton", second);
    }

    public static void FirstStartBody()
    {
        Play.Boot();
        // First start: the consent dialog asks; the title shows rank 0, no life and a fresh tournament.
        string screen = Play.Do("screen");
        Assert.Contains("AcceptButtonLabel", screen);
        Assert.Contains("TournamentTimer: Available", screen);
        AssertTitleShowsRank();
        Assert.True(Find("PreviousRewardButton").activeInHierarchy);
        Assert.False(Find("ExtendLifeViewer").activeSelf);

        Play.Do("click AcceptButton", "type PlayerNameField Bob", "click PlayButton");
        MenuTests.LoseMatch();
        Play.Do("click ContinueButton", "wait 1");
        Assert.Equal("Title", Commands.CurrentState());
        Play.NoExceptions();
    }

    public static void SecondStartBody()
    {
        Play.Boot();
        Assert.Equal("Bob", Find("PlayerNameField").GetComponent<InputField>().text);
        Assert.True(ScoreManager.Instance.Rank > 0);
        AssertTitleShowsRank();
        System.Console.WriteLine("exp after restart: " + ScoreManager.Instance.Exp);
        Play.NoExceptions();
    }

    /// <summary>The rank gauge shows the stored rank's icon and the experience within that rank.</summary>
    static void AssertTitleShowsRank()
    {
        var score = ScoreManager.Instance;
        int previous = score.Rank > 0 ? score.GetTotalRequreExp(score.Rank - 1) : 0;
        string screen = Play.Do("screen");
        Assert.Contains("nowExpText: " + (score.Exp - previous), screen);
        Assert.Contains("requreExpText: " + (score.GetTotalRequreExp(score.Rank) - previous), screen);
        Assert.Equal("rank" + score.Rank, ((Image)SceneTools.Get(RankGauge.Instance, "rankIcon")).sprite.name);
    }

    static GameObject Find(string name)
    {
        return Object.FindObjectsOfType<GameObject>(true).First(g => g.name == name);
    }
}
