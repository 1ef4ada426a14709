using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HyperCasual;
using HyperCasual.Vibration;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu jobs as a player does them from the title: skins, settings, the daily tournament,
/// name/VIP/ads and the cross-promotion video, then the rules and error paths they rest on.
/// </summary>
public class MenuTests
{
    // ------------------------------------------------------------------ job 6: skins

    [Fact]
    public void SkinScreenPagesLockedSkinsAndSavesTheChosenColour()
    {
        string data = GameRun.NewDataDir();
        string first = GameRun.Isolated(typeof(MenuTests), nameof(SkinsBody), data);
        Assert.Contains("Analytics: change_skin {name=default}", first);
        GameRun.Isolated(typeof(MenuTests), nameof(SkinsAfterRestartBody), data);
    }

    public static void SkinsBody()
    {
        Play.Boot();
        Play.Do("click AcceptButton", "click SkinButton", "wait 1");
        Assert.Equal("Skin", Commands.CurrentState());
        var skin = SkinUI.Instance;
        var pages = (System.Collections.IList)SceneTools.Get(skin, "skinDataList");
        Assert.Equal(SceneBuilder.CharacterSkins.Length, pages.Count);

        // Swipes turn the pages. A locked skin: no select or colour buttons, its achievement shows;
        // no VIP button.
        Page(Array.IndexOf(SceneBuilder.CharacterSkins, "Rank1Silver"));
        Assert.Contains("descriptionText: Achieve silver rank", Play.Do("screen"));
        Assert.Contains("button SelectSkinButton", Play.Do("click SelectSkinButton"));
        Assert.False(Obj("ColorSelectorBase").activeSelf);
        Assert.True(Obj("achievementGauge").activeSelf);
        Assert.False(Obj("OpenVipButton").activeSelf);
        // The VIP skin is locked with its ribbon and the VIP button.
        Page(pages.Count - 1);
        Assert.True(((SkinUI.SkinUIData)pages[pages.Count - 1]).PremiumRibbon.gameObject.activeSelf);
        Assert.True(Obj("OpenVipButton").activeInHierarchy);
        Assert.False(Obj("SelectSkinButton").activeSelf);

        // The default skin can change colour: the third colour button paints its model.
        Page(0);
        Assert.True(Obj("ColorSelectorBase").activeInHierarchy);
        Play.Do("click ColorSelectButton(Clone) 3");
        var picked = SkinManager.Instance.Colors[2];
        Assert.Equal(picked, ((SkinUI.SkinUIData)pages[0]).skinUiInstance.GetColor());
        Play.Do("click SelectSkinButton", "wait 2");
        Assert.Equal("Title", Commands.CurrentState());
        Assert.Equal(picked, TitleModel().GetColor());
        Play.NoExceptions();
    }

    public static void SkinsAfterRestartBody()
    {
        Play.Boot();
        Engine.Run(1.5f);
        var picked = SkinManager.Instance.Colors[2];
        Assert.Equal(picked, TitleModel().GetColor());
        Play.Do("click SkinButton", "wait 1");
        var pages = (System.Collections.IList)SceneTools.Get(SkinUI.Instance, "skinDataList");
        Assert.Equal(picked, ((SkinUI.SkinUIData)pages[0]).skinUiInstance.GetColor());

        // An unlocked skin that can't change colour (the hidden ninja's) keeps its own colour when
        // selected after a coloured one, and the next match wears it.
        Play.Do("click SkinCancelButton", "wait 1", "click TitleLogoButton", "wait 4.5", "click SkinButton", "wait 1");
        int ninja = Array.IndexOf(SceneBuilder.CharacterSkins, "findHiddenButton");
        Page(ninja);
        Color own = ((SkinUI.SkinUIData)pages[ninja]).skinUiInstance.GetColor();
        Play.Do("click SelectSkinButton", "wait 2", "click PlayButton", "wait 1");
        var worn = SceneBuilder.Player.GetComponentInChildren<Model>();
        Assert.StartsWith("findHiddenButton", worn.name);
        Assert.Equal(own, worn.GetColor());
        Assert.NotEqual(picked, own);
        Play.NoExceptions();
    }

    [Fact]
    public void BuyingVipUnlocksTheVipSkinWhichTheUseSkinPopupSelects()
    {
        string data = GameRun.NewDataDir();
        string output = GameRun.Isolated(typeof(MenuTests), nameof(VipSkinBody), data);
        Assert.Contains("AddToPopup : vip", output);
        GameRun.Isolated(typeof(MenuTests), nameof(VipSkinAfterRestartBody), data);
    }

    public static void VipSkinBody()
    {
        Play.Boot();
        Play.Do("click AcceptButton", "click SkinButton", "wait 1");
        Page(SceneBuilder.CharacterSkins.Length - 1);
        Play.Do("click OpenVipButton");
        Assert.True(Obj("VipUIBase").activeInHierarchy);
        Assert.Contains("OpenURL: " + HyperCasual.Consent.ConsentManager.TermsURL, Printed("click TermsOfUseButton"));
        Assert.Contains("OpenURL: " + HyperCasual.Consent.ConsentManager.PrivacyPolicyURL, Printed("click PrivacyPolicyButon"));
        Play.Do("click VipPurchaseButton", "wait 1");
        // The purchase closes the panel, goes back to the title with a life, and the skin unlocks.
        Assert.Equal("Title", Commands.CurrentState());
        Assert.False(Obj("VipUIBase").activeSelf);
        Assert.Equal(1, SceneBuilder.Player.LifeCount);
        var vip = SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSkinGroup("Character").Skins.Last();
        // It shows as new: on the title's skin button and on its page.
        Assert.True(vip.IsNew());
        Assert.True(Obj("hasNewSkinIcon").activeSelf);
        var pages = (System.Collections.IList)SceneTools.Get(SkinUI.Instance, "skinDataList");
        Assert.True(((SkinUI.SkinUIData)pages[pages.Count - 1]).newSkinIcon.activeSelf);

        // The use-skin popup offers it after a rewarded video, then closes and its blind fades out.
        Assert.True(Obj("UseSkinPopup").activeSelf);
        Play.Do("click UseSkinButton", "wait 1.1");
        var blind = (CanvasGroup)SceneTools.Get(UseSkinPopup.Instance, "BlindForUseSkinPopup");
        Assert.True(blind.gameObject.activeSelf && blind.alpha < 0.5f);
        Play.Do("wait 1");
        Assert.Equal("_vip_gold", SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSelectedSkin("Character").Name);
        Assert.False(vip.IsNew());
        Assert.False(Obj("UseSkinPopup").activeSelf);
        Play.NoExceptions();
    }

    public static void VipSkinAfterRestartBody()
    {
        Play.Boot();
        Assert.Equal("_vip_gold", SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSelectedSkin("Character").Name);
        Play.NoExceptions();
    }

    [Fact]
    public void ReopenedSkinListShowsTheCurrentPageAndOnePageSitsAtZero()
    {
        GameRun.Isolated(typeof(MenuTests), nameof(SkinPagesBody), GameRun.NewDataDir());
    }

    public static void SkinPagesBody()
    {
        Play.Boot();
        // A fling, then Back before the list has settled: the list opens again on the current page.
        Play.Do("click AcceptButton", "click SkinButton", "wait 1", "swipe -1000 0 0.1", "click SkinCancelButton", "wait 1", "click SkinButton", "wait 1");
        var snap = (ScrollSnap)SceneTools.Get(SkinUI.Instance, "scrollSnap");
        Assert.Equal(0, (int)SceneTools.Get(SkinUI.Instance, "currentIndex"));
        Assert.Equal(0, snap.hIndex);
        Assert.Equal(0f, snap.normalizedPosition.x);
        // A list of a single page keeps it at the start.
        var one = SceneTools.Add<ScrollSnap>("OnePage");
        one.InitPages(1, 1);
        one.SetPagePosition(0, 0);
        Assert.Equal(0f, one.normalizedPosition.x);
        Assert.Equal(0f, one.normalizedPosition.y);
        Play.NoExceptions();
    }

    // ------------------------------------------------------------------ job 8: settings

    [Fact]
    public void SettingsAreSavedAndAppliedAfterARestart()
    {
        string data = GameRun.NewDataDir();
        string first = GameRun.Isolated(typeof(MenuTests), nameof(SettingsBody), data);
        string second = GameRun.Isolated(typeof(MenuTests), nameof(SettingsAfterRestartBody), data);
        Assert.Contains("musicon", first);
        Assert.DoesNotContain("musicon", second);
        // The start button's text changes with the language at once, stays after a restart, and
        // English brings the first text back.
        string english = Line(first, "before: "), japanese = Line(first, "chosen: ");
        Assert.NotEqual(english, japanese);
        Assert.Equal(japanese, Line(second, "restarted: "));
        Assert.Equal(english, Line(second, "english: "));
    }

    public static void SettingsBody()
    {
        Play.Boot();
        Play.Do("click AcceptButton", "click OpenSettingButton");
        Console.WriteLine("before: " + Text("textStartButton"));
        Play.Do("click VibrationButton", "click MusicButton", "click BatterySaverButton", "click LanguageJapanese");
        Console.WriteLine("chosen: " + Text("textStartButton"));
        AssertSettingsChanged();
        Play.NoExceptions();
    }

    public static void SettingsAfterRestartBody()
    {
        Play.Boot();
        Console.WriteLine("restarted: " + Text("textStartButton"));
        Play.Do("click OpenSettingButton");
        AssertSettingsChanged();
        Play.Do("click LanguageEnglish");
        Console.WriteLine("english: " + Text("textStartButton"));
        Assert.Equal((int)SystemLanguage.English, SettingManager.Instance.RPLanguageSetting.Value);
        Play.NoExceptions();
    }

    static void AssertSettingsChanged()
    {
        var settings = SettingManager.Instance;
        Assert.False(settings.RPEnableVibration.Value);
        Assert.False(settings.RPEnableMusic.Value);
        Assert.True(settings.RPEnableBatterySaver.Value);
        Assert.Equal((int)SystemLanguage.Japanese, settings.RPLanguageSetting.Value);
        // Applied: no buzz, battery saver's frame rate and low-quality objects.
        Assert.DoesNotContain("Vibrate", Printed(_ => VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactHeavy)));
        Assert.Equal(30, Application.targetFrameRate);
        Assert.False(Obj("HighQualityEffects").activeSelf);
        Assert.True(Obj("LowQualityEffects").activeSelf);
        Assert.True(Shows("VibrationButton", false) && Shows("MusicButton", false) && Shows("BatterySaverButton", true));
        Assert.True(Shows("LanguageJapanese", true) && Shows("LanguageEnglish", false));
    }

    // ------------------------------------------------------------------ job 9: tournament

    [Fact]
    public void TournamentRoundsAreWonTimedClaimedAndRestartedAfterAVideo()
    {
        string output = GameRun.Isolated(typeof(MenuTests), nameof(TournamentBody), GameRun.NewDataDir());
        Assert.Contains("Analytics: tournament_start {round=1}", output);
        Assert.Contains("Analytics: tournament_end {round=5, victory=True}", output);
        Assert.Contains("AddToPopup : tournament1_santa", output);
    }

    public static void TournamentBody()
    {
        Play.Boot();
        Play.Do("click AcceptButton", "click TournamentButton");
        var tournament = TournamentManager.Instance;
        Assert.Equal(1, tournament.currentRound);
        Assert.Contains("no active button TournamentReStartButton", Play.Do("click TournamentReStartButton"));
        // A hidden button's label is hidden with it.
        Assert.DoesNotContain("textReStartButton", Play.Do("screen"));

        // A won round comes back to the tournament screen with the round cleared and the timer on.
        WinRound();
        Assert.Equal("TournamentUI", Commands.CurrentState());
        Assert.Equal(2, tournament.currentRound);
        var panels = (Image[])SceneTools.Get(TournamentUI.Instance, "RoundPanels");
        Assert.Equal((Color)SceneTools.Get(TournamentUI.Instance, "ClearedPanelColor"), panels[0].color);
        Assert.Equal((Color)SceneTools.Get(TournamentUI.Instance, "ActivePanelColor"), panels[1].color);
        Assert.Matches(@"^00:(29|30):\d\d$", Text("timer"));
        Play.Do("click TournamentCloseButton");
        Assert.Matches(@"^00:(29|30):\d\d$", Text("TournamentTimer"));
        Play.Do("click TournamentButton");

        for (int round = 2; round <= TournamentManager.RoundCount; round++)
        {
            WinRound();
        }
        Assert.True(tournament.isVictoryTournament && tournament.isFinished);
        var claim = EffectImages(Obj("TournamentClaimButton").GetComponent<EffectButton>());
        Assert.Equal((Color)SceneTools.Get(TournamentUI.Instance, "ActiveClaimButtonColorBase"), claim[0].color);
        Assert.Equal((Color)SceneTools.Get(TournamentUI.Instance, "ActiveClaimButtonColorCap"), claim[1].color);

        // The claim gives the first special reward and hides the claim button.
        Play.Do("click TournamentClaimButton", "wait 1");
        Assert.Equal(1, tournament.specialRewardClearedIndex);
        Assert.Contains("no active button TournamentClaimButton", Play.Do("click TournamentClaimButton"));

        // A finished tournament starts again from round 1 after a rewarded video, also once its
        // 30 minutes are long past (begun at midnight; before 00:30 they are not), and stays so
        // back on the title.
        SceneTools.Set(tournament, "StartTime", DateTime.Today);
        Play.Do("click TournamentReStartButton", "wait 1.5");
        Assert.Equal(1, tournament.currentRound);
        Assert.False(tournament.isFinished);
        Assert.True(Obj("TournamentStartButton").activeSelf);
        Assert.False(Obj("TournamentReStartButton").activeSelf);
        // The one special prize was given: the next tournament offers the normal reward.
        Assert.True(Obj("NormalReward").activeSelf);
        Play.Do("click TournamentCloseButton", "click TournamentButton");
        Assert.False(tournament.isFinished);
        Assert.True(Obj("TournamentStartButton").activeSelf);
        Play.NoExceptions();
    }

    // ------------------------------------------------------------------ job 10: name, VIP, ads

    [Fact]
    public void NameIsSavedVipButtonsFollowTheCodeAndAdsShowAtTheirPlaces()
    {
        string data = GameRun.NewDataDir();
        string output = GameRun.Isolated(typeof(MenuTests), nameof(NameAndAdsBody), data);
        Assert.Contains("Analytics: name_collection {player_name=Snowy}", output);
        GameRun.Isolated(typeof(MenuTests), nameof(NameAfterRestartBody), data);
    }

    public static void NameAndAdsBody()
    {
        Play.Boot();
        Assert.Contains("PlayerNameText: Snowy", Play.Do("click AcceptButton", "type PlayerNameField Snowy", "screen"));
        Assert.Equal("Snowy", SceneBuilder.Player.PlayerName);
        // VIP and no-ads are always on in this build: their title buttons and the panel stay hidden.
        Assert.Contains("no active button VipButton", Play.Do("click VipButton"));
        Assert.False(Obj("NoAdsButton").activeSelf);
        Assert.False(Obj("VipUIBase").activeSelf);

        Assert.Contains("Ad: AD_QuitGame", Printed("key escape"));
        Play.Do("click PlayButton");
        LoseMatch();
        Assert.Contains("Ad: AD_Screen_Win", Printed("click ContinueButton"));
        Assert.Equal("Title", Commands.CurrentState());
        Play.NoExceptions();
    }

    public static void NameAfterRestartBody()
    {
        Play.Boot();
        Assert.Equal("Snowy", SceneBuilder.Player.PlayerName);
        Assert.Equal("Snowy", Obj("PlayerNameField").GetComponent<InputField>().text);
        Play.NoExceptions();
    }

    // ------------------------------------------------------------------ job 13: cross-promotion

    [Fact]
    public void CrossPromotionVideoShowsReportsItsImpressionAndOpensItsLink()
    {
        string output = GameRun.Isolated(typeof(MenuTests), nameof(CrossPromotionBody), GameRun.NewDataDir());
        string app = Regex.Match(output, "cross-promotion-ad for (.+) shown").Groups[1].Value;
        Assert.NotEqual("", app);
        Assert.Contains("CrossPromotionTitle: " + app, output);
        // The impression request goes to 127.0.0.1:9, fails, and the game goes on.
        Assert.Contains("Error While Sending: Connection refused", output);
        Assert.Contains("cross-promotion-ad for " + app + " clicked", output);
        Assert.Matches(@"OpenURL: http://127\.0\.0\.1:9/\w+/android/click\?advertising_id=[^&\s]+&bundle_id=[^&\s]*&platform=\w+", output);
    }

    public static void CrossPromotionBody()
    {
        // The impression request runs on a worker; frames go on until its answer is logged.
        Printed(printed =>
        {
            Play.Boot();
            Play.Do("screen");
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 20 && !printed.ToString().Contains("Error While Sending"))
            {
                Engine.Frame();
            }
        });
        Play.Do("click CrossPromotionAdButton");
        Assert.Equal("Title", Commands.CurrentState());
        Play.NoExceptions();
    }

    // ------------------------------------------------------------------ issue 6: UI rules

    [Fact]
    public void EffectButtonsColourThemselvesAndTogglesShowAndFlipTheirSetting()
    {
        GameRun.Isolated(typeof(MenuTests), nameof(EffectButtonsBody), GameRun.NewDataDir());
    }

    public static void EffectButtonsBody()
    {
        Play.Boot();
        // Each colour button of the skin screen wears its colour on both images.
        var colours = Obj("ColorSelectorBase").transform;
        Assert.Equal(SkinManager.Instance.Colors.Length, colours.childCount);
        for (int i = 0; i < colours.childCount; i++)
        {
            var images = EffectImages(colours.GetChild(i).GetComponent<EffectButton>());
            Assert.True(images.All(image => image.color == SkinManager.Instance.Colors[i]));
        }
        // The claim button is greyed until the tournament is won.
        var claim = EffectImages(Obj("TournamentClaimButton").GetComponent<EffectButton>());
        Play.Do("click AcceptButton", "click TournamentButton");
        Assert.Equal((Color)SceneTools.Get(TournamentUI.Instance, "DisableClaimButtonColorBase"), claim[0].color);
        Assert.Equal((Color)SceneTools.Get(TournamentUI.Instance, "DisableClaimButtonColorCap"), claim[1].color);
        // Claiming before the last round is won gives nothing.
        Play.Do("click TournamentClaimButton");
        Assert.Equal(0, TournamentManager.Instance.specialRewardClearedIndex);
        Play.Do("click TournamentCloseButton", "click OpenSettingButton");

        // A toggle shows its setting and each click flips it.
        var music = SettingManager.Instance.RPEnableMusic;
        Assert.True(music.Value && Shows("MusicButton", true));
        Play.Do("click MusicButton");
        Assert.True(!music.Value && Shows("MusicButton", false));
        Play.Do("click MusicButton");
        Assert.True(music.Value && Shows("MusicButton", true));
        // The language tab sets the language setting and shows only the chosen tab on.
        Play.Do("click LanguageChinese");
        Assert.Equal((int)SystemLanguage.ChineseSimplified, SettingManager.Instance.RPLanguageSetting.Value);
        Assert.True(Shows("LanguageChinese", true) && Shows("LanguageEnglish", false) && Shows("LanguageJapanese", false));
        Play.NoExceptions();
    }

    // ------------------------------------------------------------------ rules and error paths

    [Fact]
    public void AFailedRewardedVideoGivesNothing()
    {
        Environment.SetEnvironmentVariable("GAME_AD_FAIL", "1");
        try
        {
            string output = GameRun.Isolated(typeof(MenuTests), nameof(FailedVideoBody), GameRun.NewDataDir());
            Assert.Contains("Ad video: failed", output);
            Assert.DoesNotContain("Ad video: rewarded", output);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_AD_FAIL", null);
        }
    }

    public static void FailedVideoBody()
    {
        Play.Boot();
        // No life from the title's video.
        Play.Do("click AcceptButton", "click PreviousRewardButton", "wait 1.5");
        Assert.Equal(0, SceneBuilder.Player.LifeCount);
        Assert.True(Obj("PreviousRewardButton").activeInHierarchy);
        // A lost tournament stays finished when the restart video fails.
        Play.Do("click TournamentButton", "click TournamentStartButton");
        LoseMatch();
        Play.Do("click ContinueButton", "wait 1");
        Assert.Equal("TournamentUI", Commands.CurrentState());
        Assert.True(TournamentManager.Instance.isFinished);
        Play.Do("click TournamentReStartButton", "wait 1.5");
        Assert.True(TournamentManager.Instance.isFinished);
        Assert.Contains("no active button TournamentStartButton", Play.Do("click TournamentStartButton"));
        Play.NoExceptions();
    }

    [Fact]
    public void AHiddenOrNonInteractableButtonIsNotClicked()
    {
        string output = GameRun.Isolated(typeof(MenuTests), nameof(HiddenButtonsBody), GameRun.NewDataDir());
        Assert.DoesNotContain("OpenURL", output);
    }

    public static void HiddenButtonsBody()
    {
        Play.Boot();
        // The consent dialog is gone once answered.
        Play.Do("click AcceptButton");
        Assert.Contains("no active button AcceptButton", Play.Do("click AcceptButton"));
        // Back from a match the cross-promotion is hidden (cross-platform is off): its button is
        // not interactable and opens no link.
        Play.Do("click PlayButton");
        LoseMatch();
        Play.Do("click ContinueButton", "wait 1");
        Assert.Equal("Title", Commands.CurrentState());
        Assert.Contains("button CrossPromotionAdButton is not interactable", Play.Do("click CrossPromotionAdButton"));
        Play.NoExceptions();
    }

    [Fact]
    public void NoInterstitialAfterARewardedDoubleExp()
    {
        string output = GameRun.Isolated(typeof(MenuTests), nameof(DoubleExpBody), GameRun.NewDataDir());
        Assert.DoesNotContain("Ad: AD_Screen_Win", output);
    }

    public static void DoubleExpBody()
    {
        Play.Boot();
        Play.Do("click AcceptButton", "click PlayButton");
        LoseMatch();
        int exp = ScoreManager.Instance.Exp;
        Play.Do("click DoubleExpButton", "wait 1.5", "click ContinueButton", "wait 1");
        Assert.True(ScoreManager.Instance.Exp > exp);
        Assert.Equal("Title", Commands.CurrentState());
        Play.NoExceptions();
    }

    // ------------------------------------------------------------------ helpers

    /// <summary>From the countdown of a started match, falls into the dead area and waits for the result.</summary>
    public static void LoseMatch()
    {
        Play.Do("wait 3");
        SceneBuilder.Player.transform.position = new Vector3(0, -10, 0);
        // Lose lasts 1 s; the result's continue button shows at most 2.6 s later.
        Play.Do("wait 4");
        Assert.Equal("Result", Commands.CurrentState());
    }

    /// <summary>Starts a tournament round, knocks every opponent into the dead area, and continues.</summary>
    static void WinRound()
    {
        Play.Do("click TournamentStartButton", "wait 3");
        foreach (var enemy in GameRuleController.Instance.ActiveEnemies.ToArray())
        {
            enemy.transform.position = new Vector3(0, -10, 0);
        }
        Play.Do("wait 4");
        Assert.Equal("Result", Commands.CurrentState());
        Play.Do("wait 3", "click ContinueButton", "wait 1");
    }

    /// <summary>
    /// Swipes the skin list to a page as a finger does, one page's width a page and slowly enough
    /// not to fling past it; the snap ends on that page.
    /// </summary>
    static void Page(int index)
    {
        int pages = index - (int)SceneTools.Get(SkinUI.Instance, "currentIndex");
        Play.Do(FormattableString.Invariant($"swipe {-pages * Screen.width} 0 {Math.Abs(pages) * 2}"), "wait 1");
        Assert.Equal(index, (int)SceneTools.Get(SkinUI.Instance, "currentIndex"));
    }

    static Model TitleModel()
    {
        return Obj("TitleSkinViewer").GetComponentInChildren<Model>();
    }

    static Image[] EffectImages(EffectButton button)
    {
        return new[] { (Image)SceneTools.Get(button, "baseImage"), (Image)SceneTools.Get(button, "capImage") };
    }

    /// <summary>Whether a toggle shows the given look (its On child active and Off inactive, or the reverse).</summary>
    static bool Shows(string toggle, bool on)
    {
        var t = Obj(toggle).transform;
        return t.Find("On").gameObject.activeSelf == on && t.Find("Off").gameObject.activeSelf == !on;
    }

    /// <summary>The first object of that name, active or not.</summary>
    static GameObject Obj(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<GameObject>(true).First(g => g.name == name);
    }

    static string Text(string name)
    {
        return Obj(name).GetComponent<Text>().text;
    }

    static string Line(string output, string prefix)
    {
        return output.Split('\n').First(l => l.StartsWith(prefix)).Substring(prefix.Length).Trim();
    }

    /// <summary>What the commands (or the action) print, Debug.Log lines included.</summary>
    static string Printed(params string[] commands)
    {
        return Printed(_ => Play.Do(commands));
    }

    static string Printed(Action<StringWriter> action)
    {
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action(printed);
        }
        finally
        {
            Console.SetOut(console);
        }
        console.Write(printed.ToString());
        return printed.ToString();
    }
}
