/*
 * Runs each start-up scenario as a static body inside GameRun.Isolated with its own data
 * directory, then checks the text the run returns, which includes everything the body printed.
 * Bodies print a marker just before accepting consent, so a test can split that text into what
 * happened before and after the answer. Running two bodies on one directory shows what a later
 * start reads back from the first. Remote config is supplied as a remote-config.json file written
 * into the data directory before the run.
 */
using System;
using System.IO;
using System.Linq;
using HyperCasual;
using HyperCasual.Consent;
using UniRx;
using Xunit;

/// <summary>
/// Start-up services (issue 8, jobs 11 and 12): consent, analytics and remote config, as the
/// program joins them.
/// </summary>
public class ServicesTests
{
    /// <summary>
    /// Bodies print this right before clicking AcceptButton; tests cut the output at its first
    /// index, so a body that never prints it makes Substring throw on the -1 index.
    /// </summary>
    const string Mark = "--- consent accepted ---";

    static int Count(string text, string part)
    {
        // Split yields one more piece than there are matches, e.g. "a-b-c" split on "-" gives 3
        // pieces, so 2; empty pieces are kept, so adjacent matches still count.
        return text.Split(part).Length - 1;
    }

    [Fact]
    public void ConsentIsAskedOnceSavedAndActivatesTheServices()
    {
        string dir = GameRun.NewDataDir();
        // Both runs share this directory, so the second run starts with the answer stored by the
        // first.
        string first = GameRun.Isolated(typeof(ServicesTests), nameof(FirstRunBody), dir);
        // The privacy link opens; the services start once, and only after the answer.
        Assert.Contains("OpenURL: " + ConsentManager.PrivacyPolicyURL, first);
        string before = first.Substring(0, first.IndexOf(Mark));
        Assert.DoesNotContain("Consent: analytics activated", before);
        // Exactly one match each also proves the services are not started a second time after the
        // answer.
        Assert.Equal(1, Count(first, "Consent: analytics activated (consented: True)"));
        Assert.Equal(1, Count(first, "Consent: ads activated (personalized: True)"));
        Assert.Equal(1, Count(first, "Consent: remote config activated"));
        Assert.Contains("RemoteConfig: fetch succeeded", first);

        // A later run does not ask again and starts the services at once.
        string second = GameRun.Isolated(typeof(ServicesTests), nameof(LaterRunBody), dir);
        Assert.Contains("Consent: analytics activated (consented: True)", second);
        Assert.Contains("RemoteConfig: fetch succeeded", second);
    }

    public static void FirstRunBody()
    {
        Play.Boot();
        Assert.Contains("ConsentText:", Play.Do("screen"));
        Assert.False(SettingsObject<ConsentManager>.Instance.IsDecided);
        Play.Do("click PrivacyPolicyButton");
        // Printed after the privacy click, so the OpenURL line falls before the marker while the
        // activations must fall after it.
        Console.WriteLine(Mark);
        Play.Do("click AcceptButton");
        string screen = Play.Do("screen");
        Assert.DoesNotContain("ConsentText:", screen);
        Assert.DoesNotContain("AcceptButton", screen);
        Assert.Equal("Title", Commands.CurrentState());
        var consent = SettingsObject<ConsentManager>.Instance;
        Assert.True(consent.IsDecided);
        Assert.True(consent.IsInitialized);
        Assert.Equal(Ternary.True, consent.IsConsentedToGeisha());
        Play.NoExceptions();
    }

    public static void LaterRunBody()
    {
        Play.Boot();
        Assert.DoesNotContain("ConsentText:", Play.Do("screen"));
        // Clicking a button that is not shown returns this message, so it confirms the dialog is
        // absent rather than just hidden text.
        Assert.Equal("no active button AcceptButton", Play.Do("click AcceptButton").Trim());
        // Started from the stored answer, it is initialised; a reset asks again.
        var consent = SettingsObject<ConsentManager>.Instance;
        Assert.True(consent.IsInitialized);
        // Clearing the stored decision makes the dialog appear again in the same run.
        consent.Reset();
        Assert.Contains("ConsentText:", Play.Do("screen"));
        Play.NoExceptions();
    }

    [Fact]
    public void AnalyticsEventsReachTheAdaptersOnlyAfterConsent()
    {
        // A fresh directory guarantees the consent dialog asks first.
        string output = GameRun.Isolated(typeof(ServicesTests), nameof(AnalyticsBody), GameRun.NewDataDir());
        // Before the answer no adapter is active: the name typed then goes nowhere.
        string before = output.Substring(0, output.IndexOf(Mark));
        // The after part starts at the marker itself, so it holds everything from the accept click
        // on.
        string after = output.Substring(output.IndexOf(Mark));
        Assert.DoesNotContain("AnalyticsEvent:", before);
        Assert.DoesNotContain("Analytics: ", before);
        // With consent the log adapter prints each event and the Unity adapter (all events pass
        // its filter) sends it; the Tenjin adapter's name filter lets neither of these through.
        Assert.Contains("AnalyticsEvent:name_collection, player_name=Bob", after);
        Assert.Contains("Analytics: name_collection {player_name=Bob}", after);
        Assert.Contains("AnalyticsEvent:game_result, play_count=1, sec=", after);
        Assert.Contains("Analytics: game_result {play_count=1, sec=", after);
        Assert.Contains("AnalyticsEvent:player_status, play_count=1, exp=", after);
        Assert.Contains("Analytics: player_status {play_count=1, exp=", after);
        // One lost match must send game_result once, not once per adapter path.
        Assert.Equal(1, Count(after, "AnalyticsEvent:game_result"));
    }

    public static void AnalyticsBody()
    {
        Play.Boot();
        // The name typed before consent must leave no event in the before part.
        Play.Do("type PlayerNameField Bob");
        Console.WriteLine(Mark);
        // The name is typed again after accepting so that name_collection is sent with consent in
        // place.
        Play.Do("click AcceptButton", "type PlayerNameField Bob");
        Play.Do("click PlayButton");
        MenuTests.LoseMatch();
        Play.NoExceptions();
    }

    [Fact]
    public void RemoteConfigValuesApplyBeforeTheTitleAndInvalidJsonKeepsDefaults()
    {
        string dir = GameRun.NewDataDir();
        string file = Path.Combine(dir, "remote-config.json");
        // The text stops after a trailing comma, so parsing it fails.
        File.WriteAllText(file, "{ \"number_of_people_at_fist\": 1, ");
        string first = GameRun.Isolated(typeof(ServicesTests), nameof(InvalidConfigBody), dir);
        Assert.Contains("RemoteConfig: fetch failed", first);

        File.WriteAllText(file, "{ \"enable_small_number_at_first\": true, \"number_of_people_at_fist\": 1, " +
            "\"intersticial_sec\": 45, \"enemys_move_sensitivity_when_player_lose\": 0.25, \"enable_collect_name\": false, \"enable_matching_ui\": true }");
        // The first run already accepted consent in this directory, so this run fetches config at
        // boot without a click.
        GameRun.Isolated(typeof(ServicesTests), nameof(ValidConfigBody), dir);
    }

    public static void InvalidConfigBody()
    {
        Play.Boot();
        Play.Do("click AcceptButton");
        // The fetch failed, yet the defaults hold and the title goes on.
        var settings = SettingManager.Instance;
        // These are the defaults the failed fetch must leave in place: 4 people, 30 seconds, name
        // collection on.
        Assert.Equal(4, settings.NumberOfPeopleAtFirst);
        Assert.Equal(30f, settings.IntersticialSec);
        Assert.True(settings.EnableCollectName);
        Assert.Equal("Title", Commands.CurrentState());
        Play.NoExceptions();
    }

    public static void ValidConfigBody()
    {
        int peopleAtTitle = -1;
        // Subscribing before Boot captures the value at the moment Title starts; -1 stays if Title
        // never starts.
        StateManager.Title.OnStart.Subscribe(_ => peopleAtTitle = SettingManager.Instance.NumberOfPeopleAtFirst);
        Play.Boot();
        Assert.Equal(1, peopleAtTitle);
        var settings = SettingManager.Instance;
        Assert.True(settings.EnableSmallNumberAtFirst);
        Assert.Equal(45f, settings.IntersticialSec);
        Assert.Equal(0.25f, settings.EnemysMoveSensitivityWhenPlayerLose);
        Assert.False(settings.EnableCollectName);
        // The first match brings one enemy instead of four, shown joining on the matching screen
        // before the countdown.
        Play.Do("click PlayButton");
        Assert.Single(GameRuleController.Instance.ActiveEnemies);
        string name = GameRuleController.Instance.ActiveEnemies[0].PlayerName;
        bool joined = false;
        // Steps at most 600 frames while Matching lasts, checking each frame whether any UI text
        // shows the enemy's name.
        for (int i = 0; i < 600 && StateManager.Instance.NowStateIs(StateManager.Matching); i++)
        {
            joined |= UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text.Contains(name));
            UnityEngine.Engine.Frame();
        }
        Assert.True(joined);
        // Confirms the loop ended because Matching finished, not because the frame cap ran out.
        Assert.False(StateManager.Instance.NowStateIs(StateManager.Matching));
        Play.NoExceptions();
    }
}
