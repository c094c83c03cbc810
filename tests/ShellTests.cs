/*
 * Drives the game's front end through scripted taps, keys, waits, typed text and show commands,
 * each in a fresh data directory. The tests then check the printed screens, the save.json and
 * playerprefs.json the run leaves behind, and the stderr and device logs. Most tests start from
 * Returning, which writes both files before the game starts, and some add a remote config cache
 * from CacheRemoteConfig, which SdkTests also uses. ShellRulesTests instead builds Unity objects
 * in-process and resets the shared localization instance afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// The front end played through the player: intro, age, main menu, options, credits, HUD, popups,
// loading, text, tutorial, notifications, censoring and Arabic text.
public class ShellTests
{
    // A returning player (past the intro and age gate, tutorial skipped) at the main menu.
    static string Returning(string prefs = "", string save = "")
    {
        // The prefs and save arguments are pasted inside the JSON objects, so a caller must start
        // each with a comma, for example ",\"setting.notifications\":0".
        var dir = GameRun.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "save.json"), "{\"user\":{\"isNewUser\":false,\"age\":21" + save + "}}");
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"), "{\"debug.skipFtue\":1" + prefs + "}");
        return dir;
    }

    /// <summary>
    /// Reads a file from the run's data directory through GameRun.
    /// </summary>
    static string Read(string dir, string file) { return GameRun.Read(dir, file); }

    // Each `show` of a run, split where the HUD starts it.
    static string[] Shows(string screen) { return ("\n" + screen).Split("\nHUD\n").Skip(1).ToArray(); }

    // The remote config as the game caches it, with the checksum it verifies.
    internal static void CacheRemoteConfig(string dir, Func<string, string> edit)
    {
        // Starts from the bundled dynamic.json and lets the caller edit it, for example to change
        // a version number.
        var raw = edit(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "dynamic.json")));
        var date = "1/1/2026 12:00:00 PM";
        // The checksum is the uppercase hex SHA-1 of the raw JSON, then its length, then the date
        // string, then that string's length (20 characters for this date).
        var hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(raw + raw.Length + date + date.Length)));
        // Writes the same shape SdkTests reads and tampers with: rawJson, hash, date and version.
        File.WriteAllText(Path.Combine(dir, "trashstash"), Newtonsoft.Json.JsonConvert.SerializeObject(new { rawJson = raw, hash, date, version = "1" }));
    }

    [Fact]
    public void GuestPicksAnAgeThatIsSavedAndOpensTheLinks()
    {
        var dir = GameRun.NewDataDir();
        // Opens the terms and privacy popups and confirms each, then picks the age button labelled
        // 30 and continues. The age must be saved and both links must be opened.
        var screen = GameRun.Play(dir, "tap BtnGuest", "tap BtnTos", "show", "tap ButtonOne", "tap BtnPrivacy", "tap ButtonOne",
            "tap 30", "tap ContinueButton", "show");
        Assert.Contains("How old are you?", screen);
        Assert.Contains("Open the terms of service in your browser?", screen);
        Assert.Contains("HorseAppearanceScreen", screen);
        Assert.Contains("\"age\": 30", Read(dir, "save.json"));
        var log = Read(dir, "stderr.log");
        Assert.Contains("OpenURL: http://game-studio.example/terms-of-service.html", log);
        Assert.Contains("OpenURL: http://game-studio.example/privacy-policy.html", log);
    }

    [Fact]
    public void TutorialRunsTheFirstRaceThroughTheLoadingScreenAndGoesOnAtTheMap()
    {
        var dir = GameRun.NewDataDir();
        // Runs through the tutorial screens, confirms the race intro, races with two boosts, then
        // continues to the map. Three shows record the welcome popup, the race intro and the map.
        var screen = GameRun.Play(dir, "tap BtnGuest", "tap ContinueButton", "tap ContinueButton", "tap ExitButton", "key Escape", "show",
            "tap ButtonOne", "show", "tap StartRaceButton", "tap BoostButton", "tap BoostButton", "wait 60", "tap ContinueButton", "wait 5", "show");
        var shows = Shows(screen);
        Assert.Contains("TitleLabel \"Welcome to the Crew!\"", shows[0]);
        Assert.Contains("RaceIntroScreen", shows[1]);
        Assert.Contains("MapScreenScroll", shows[2]);
        Assert.Contains("TitleLabel \"Great Rowing!\"", shows[2]);
        Assert.Contains("\"ftuePhaseIndex\": 2", Read(dir, "save.json"));
        // The loading screen's tip index is saved in player prefs as 2 after this run.
        Assert.Contains("\"loading.tipIndex\":2", Read(dir, "playerprefs.json"));
    }

    [Fact]
    public void BootRoutesByPlayerState()
    {
        var child = GameRun.NewDataDir();
        // An age of 12 sends a returning player back to the age gate; this is checked below.
        File.WriteAllText(Path.Combine(child, "save.json"), "{\"user\":{\"isNewUser\":false,\"age\":12,\"ftuePhaseIndex\":4}}");
        var noBoat = GameRun.NewDataDir();
        // A player still at tutorial phase 0 starts at the appearance screen.
        File.WriteAllText(Path.Combine(noBoat, "save.json"), "{\"user\":{\"isNewUser\":false,\"age\":40,\"ftuePhaseIndex\":0}}");
        Assert.Contains("AgeSelectionScreen", GameRun.Play(child, "show"));
        Assert.Contains("HorseAppearanceScreen", GameRun.Play(noBoat, "show"));
    }

    [Fact]
    public void MainMenuButtonsReachTheirScreens()
    {
        var dir = Returning();
        // Each BackButton or BtnClose returns to the main menu before the next button, so every
        // show captures exactly one destination, seven in all.
        var screen = GameRun.Play(dir, "show", "tap BtnPlay", "show", "tap BackButton", "tap BtnSpecials", "show", "tap BackButton",
            "tap BtnSeasonCompetition", "show", "tap BackButton", "tap Logo", "show", "tap BackButton", "tap BtnOptions", "show",
            "tap BtnClose", "tap BtnShare", "tap BtnNews", "show");
        var shows = Shows(screen);
        Assert.Equal(7, shows.Length);
        Assert.Contains("MainMenuScreen", shows[0]);
        Assert.DoesNotContain("Popup", shows[0]);
        Assert.Contains("MapScreen", shows[1]);
        Assert.Contains("MyStableScreen", shows[2]);
        Assert.Contains("OnlineStakesLeaderboard", shows[3]);
        Assert.Contains("CreditsScreen", shows[4]);
        Assert.Contains("OptionsScreen", shows[5]);
        Assert.Contains("\"Buy Gold\"", shows[6]);
        // The share button leaves a "share" entry in device.log; it does not open a screen of its
        // own.
        Assert.Contains("\"share\"", Read(dir, "device.log"));
    }

    [Fact]
    public void EscapeAsksBeforeQuitting()
    {
        var dir = Returning();
        // Escape opens the quit popup, and No Thanks closes it. Escape again and CloseButton close
        // the second one. The third popup is answered Yes, which quits.
        var screen = GameRun.Play(dir, "key Escape", "show", "tap ButtonTwo", "key Escape", "tap CloseButton", "show", "key Escape", "tap ButtonOne", "show");
        Assert.Contains("TitleLabel \"Please Confirm\"", screen);
        Assert.Contains("BodyLabel \"Do you want to quit the game?\"", screen);
        Assert.Contains("ButtonOne [button]\n    Label \"Yes\"", screen);
        Assert.Contains("ButtonTwo [button]\n    Label \"No Thanks\"", screen);
        // The popup appears only in the first show: it is printed exactly once across all three,
        // so closing it leaves no copy behind.
        Assert.Equal(1, screen.Split("Popup(Clone)").Length - 1);
        Assert.Contains("Application.Quit", Read(dir, "stderr.log"));
    }

    [Fact]
    public void AScreenAskedForWhileTheOldOneGoesOutIsDropped()
    {
        // the foal poppit opens its screen 0.3 s after the tap, while the logo's credits screen is replacing the menu
        var screen = GameRun.Play(FoalTests.Foal(new[] { 200f, 200f, 200f, 200f }, 0, 48), "settle 0", "tap TrainingButton", "wait 0.25", "tap Logo", "settle 2", "wait 3", "show");
        Assert.Contains("CreditsScreen", screen);
        Assert.DoesNotContain("FoalHomeScreen", screen);
    }

    [Fact]
    public void DailyBonusShowsOnlyAfterADay()
    {
        // Builds a save fragment, with its leading comma, whose last bonus date is the given
        // number of hours ago in UTC.
        Func<int, string> hoursAgo = h => ",\"lastBonusDate\":\"" + DateTime.UtcNow.AddHours(-h).ToString("yyyy-MM-dd HH:mm:ssZ") + "\"";
        // At 23 hours, less than a day has passed, so no daily bonus screen may appear.
        var early = GameRun.Play(Returning("", hoursAgo(23)), "show");
        Assert.DoesNotContain("DailyBonusScreen", early);
    }

    [Fact]
    public void NewerBuildOffersAnUpdateThatCannotBeDismissedWhenForced()
    {
        var dir = Returning();
        // Raises the latest Android version to 2 and forces the upgrade in the cached remote
        // config.
        CacheRemoteConfig(dir, j => j.Replace("\"latestAndroidVersion\": 1", "\"latestAndroidVersion\": 2")
            .Replace("\"forceUpgradeAndroidVersion\": false", "\"forceUpgradeAndroidVersion\": true"));
        // Escape must not dismiss the forced popup, which has no CloseButton. Its ButtonOne opens
        // the store page and quits the game.
        var screen = GameRun.Play(dir, "key Escape", "show", "tap ButtonOne");
        Assert.Contains("PopupFTUE", screen);
        Assert.Contains("TitleLabel \"Update Available\"", screen);
        Assert.Contains("Label \"Get It Now\"", screen);
        Assert.DoesNotContain("CloseButton", screen);
        var log = Read(dir, "stderr.log");
        Assert.Contains("OpenURL: market://details?id=com.solroro.crew", log);
        Assert.Contains("Application.Quit", log);
    }

    [Fact]
    public void OptionsSaveTheNicknameButNotABlankOne()
    {
        var dir = Returning();
        // The run uses the C.UTF-8 locale; under it the app version label is expected to show
        // [US].
        var plainLocale = new System.Collections.Generic.Dictionary<string, string> { ["LANG"] = "C.UTF-8", ["LC_ALL"] = "C.UTF-8" };
        // Sets a nickname and reopens the options to read it back. It then types a blank one,
        // which must raise "Please enter a nickname." and leave the saved name unchanged.
        var screen = GameRun.PlayWith(plainLocale, dir, "tap BtnOptions", "type NickNameInput Stroke Seat", "tap BtnClose", "tap BtnOptions", "show",
            "type NickNameInput  ", "tap BtnClose", "show", "tap ButtonOne", "tap BtnTos", "tap ButtonOne", "tap BtnPrivacy", "tap ButtonOne",
            "tap BtnSupport", "show");
        Assert.Contains("NickNameLabel \"Stroke Seat\"", screen);
        Assert.Contains("AppVersionLabel \"App version [US]: ", screen);
        Assert.Contains("BodyLabel \"Please enter a nickname.\"", screen);
        Assert.Contains("\"nickName\": \"Stroke Seat\"", Read(dir, "save.json"));
        Assert.Contains("BtnFaq", screen);
        var log = Read(dir, "stderr.log");
        Assert.Contains("OpenURL: http://www.studio.example/terms-of-service.html", log);
        Assert.Contains("OpenURL: http://www.studio.example/privacy-policy.html", log);
        // None of the option buttons, including support, may log an exception.
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void ProfaneNicknameShowsCensored()
    {
        var dir = Returning();
        var screen = GameRun.Play(dir, "tap BtnOptions", "type NickNameInput Fucker", "tap BtnClose", "tap BtnOptions", "show");
        // The nickname is shown with its first letter kept and every other letter starred, at the
        // same length.
        Assert.Contains("NickNameLabel \"F*****\"", screen);
    }

    [Fact]
    public void CreditsLinksOpenAfterTheirPopups()
    {
        var dir = Returning();
        // Each credits link first shows a popup; its ButtonOne opens the link.
        var screen = GameRun.Play(dir, "tap Logo", "tap BtnLike", "show", "tap ButtonOne", "tap BtnFollow", "tap ButtonOne", "show");
        Assert.Contains("PopupMini", screen);
        // After the last credits screen no popup remains, so confirming a link closes its popup.
        Assert.DoesNotContain("PopupMini", screen.Substring(screen.LastIndexOf("CreditsScreen")));
        var log = Read(dir, "stderr.log");
        Assert.Contains("OpenURL: https://www.facebook.com/examplegame", log);
        Assert.Contains("OpenURL: http://twitter.com/examplegame", log);
    }

    [Fact]
    public void HudOpensTheStoreAndGoesBack()
    {
        // Both the cash and the premium buttons open the store. Logo then BackButton returns from
        // the credits screen to the main menu.
        var screen = GameRun.Play(Returning(), "show", "tap AddCashButton", "show", "tap BtnClose", "tap AddPremiumButton", "show",
            "tap BtnClose", "tap Logo", "tap BackButton", "show");
        var shows = Shows(screen);
        // A returning player starts with 0 cash, 10 premium and full energy.
        Assert.Contains("CashLabel \"0\"", shows[0]);
        Assert.Contains("PremiumLabel \"10\"", shows[0]);
        Assert.Contains("StaminaLabel \"10/10\"", shows[0]);
        Assert.Contains("IAPScreen", shows[1]);
        Assert.Contains("IAPScreen", shows[2]);
        Assert.Contains("MainMenuScreen", shows[3]);
        Assert.DoesNotContain("CreditsScreen", shows[3]);
    }

    [Fact]
    public void HudShowsEnergyChangesAndTheRefillPoppit()
    {
        // Starts with no energy and with the first-time energy grant and bundle already used.
        var dir = Returning("", ",\"energy\":0,\"firstTimeEnergyGrant\":true,\"isFirstTimeEnergyBundleAvailable\":false");
        // The map shows the empty energy bar and its timer; watching an ad grants one energy.
        var screen = GameRun.Play(dir, "tap BtnPlay", "show", "tap WatchAdButton", "show");
        Assert.Contains("StaminaLabel \"0/10\"", screen);
        Assert.Contains("TimeUntilRecharge \"More energy in 9m", screen);
        Assert.Contains("BodyLabel \"You earned one energy!\"", screen);
        Assert.Contains("StaminaLabel \"1/10\"", Shows(screen).Last());
        // The ad reward is saved, not only shown in the HUD.
        Assert.Contains("\"energy\": 1,", Read(dir, "save.json"));
    }

    [Fact]
    public void StartingARaceShowsALoadingTipAndSchedulesTheRestedNotification()
    {
        var dir = Returning();
        var screen = GameRun.Play(dir, "tap BtnPlay", "tap PlayButton", "show");
        Assert.Contains("LoadingScreen\n  TitleLabel \"Fast Starts\"", screen);
        // Starting a race schedules the crew-rested notification, which is recorded in device.log.
        Assert.Contains("\"message\":\"Your crew is rested and ready to race!\",\"delaySeconds\":599", Read(dir, "device.log"));
    }

    [Fact]
    public void NotificationsAreScheduledOnlyWhenTheSettingIsOn()
    {
        var on = Returning();
        // Notifications are turned off only in the second player's prefs.
        var off = Returning(",\"setting.notifications\":0");
        GameRun.Play(on, "show");
        GameRun.Play(off, "show");
        var log = Read(on, "device.log");
        Assert.Contains("Your crew misses you! Come back and race.", log);
        Assert.Contains("\"delaySeconds\":2591", log);
        // With the setting off, device.log has no scheduled notification at all.
        Assert.DoesNotContain("notification_scheduled", Read(off, "device.log"));
        // The scheduled come-back notification is recorded in player prefs.
        Assert.Contains("COME_BACK_D30", Read(on, "playerprefs.json"));
    }

    [Fact]
    public void UnknownSavedLanguageFallsBackToEnglish()
    {
        var dir = Returning();
        // Replaces the save so the language is one the game does not know.
        File.WriteAllText(Path.Combine(dir, "save.json"), "{\"user\":{\"isNewUser\":false,\"age\":21},\"localization\":{\"language\":\"Klingon\"}}");
        GameRun.Play(dir, "wait 31");
        // The unknown language is replaced by English in the save written back.
        Assert.Contains("\"language\": \"English\"", Read(dir, "save.json"));
    }

    [Fact]
    public void ArabicExamplesWriteTheirTextInDisplayOrder()
    {
        // Runs the Arabic text example scene. The expected strings are the example's text in
        // display order, not in the order it was typed.
        var screen = GameRun.PlayArgs("--scene ArabicText", GameRun.NewDataDir(), "show");
        Assert.Contains("GuiText \"براوقلا قابس\"", screen);
        Assert.Contains("Will appear correctly as: / الهسو الهأ", screen);
    }
}

// The text and UI rules of the front end, on the game's classes.
[Collection("InProcess")]
public class ShellRulesTests
{
    [Fact]
    public void ASubscribedLabelShowsArabicInDisplayOrderAfterALanguageChange()
    {
        // Both objects are created inactive, so their components get their text assets and
        // settings before Unity runs their activation callbacks.
        var loc = new UnityEngine.GameObject("Loc");
        loc.SetActive(false);
        var strings = loc.AddComponent<iLoc>();
        strings.TextEnglish = new UnityEngine.TextAsset("greeting=Hello");
        strings.TextArabic = new UnityEngine.TextAsset("greeting=أهلا وسهلا");
        var text = new UnityEngine.GameObject("Text");
        text.SetActive(false);
        var label = text.AddComponent<UILabel>();
        text.AddComponent<iLocLabel>().key = "greeting";
        text.GetComponent<iLocLabel>().SUBSCRIBE_TO_CHANGES = true;
        try
        {
            // The strings object is activated before the label, and the label is expected to show
            // "Hello" from the English text.
            loc.SetActive(true);
            text.SetActive(true);
            Assert.Equal("Hello", label.text);
            strings.SetLanguage(iLoc.Language.Arabic);
            // After the switch to Arabic, the label must hold the ArabicFixer output of the Arabic
            // text, not the raw string.
            Assert.Equal(ArabicSupport.ArabicFixer.Fix("أهلا وسهلا"), label.text);
        }
        finally
        {
            // Clears the static localization instance so later in-process tests do not see this
            // one.
            iLoc.Instance = null;
        }
    }

    [Fact]
    public void PunchScaleCallsBackWhenThePunchEnds()
    {
        var calls = 0;
        // The punch lasts 0.3 s, and the callback must not run while the punch is still going.
        UIUtils.PunchScale(new UnityEngine.GameObject("Button"), UnityEngine.Vector3.zero, 0.3f, () => calls++);
        Assert.Equal(0, calls);
        // Advancing DOTween by 0.4 s takes the punch past its end, so the callback runs exactly
        // once.
        DG.Tweening.DOTween.ManualUpdate(0.4f, 0.4f);
        Assert.Equal(1, calls);
    }
}
