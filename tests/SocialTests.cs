/*
 * Tests sign-in, friend invites, support and sharing end to end. Each test launches the game
 * through GameRun on a data directory, feeds it taps, then checks the printed screen tree, the
 * save's user object and the stderr.log and device.log files the run writes. Env passes variables
 * that steer the fake social sign-in: an id and names, a refusal, or a friends list. Player seeds
 * a returning player's save whose premium of 10 is the baseline that rewards are measured from.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

public class SocialTests
{
    /// <summary>
    /// Seeds an adult returning player with premium 10, so a reward shows up as the difference from
    /// 10.
    /// </summary>
    static string Player()
    {
        var dir = GameRun.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "save.json"), "{\"user\":{\"age\":21,\"isNewUser\":false,\"ftuePhaseIndex\":4,\"premium\":10}}");
        return dir;
    }

    static string Read(string dir, string file) { return GameRun.Read(dir, file); }

    static JObject User(string dir) { return GameRun.User(dir); }

    /// <summary>
    /// Builds the process environment from alternating name and value arguments. An odd count
    /// throws at pairs[i + 1], and a repeated name keeps its last value.
    /// </summary>
    static Dictionary<string, string> Env(params string[] pairs)
    {
        var env = new Dictionary<string, string>();
        for (int i = 0; i < pairs.Length; i += 2) env[pairs[i]] = pairs[i + 1];
        return env;
    }

    [Fact]
    public void IntroSignInFillsTheSaveAndARefusalStaysOnTheIntro()
    {
        var dir = GameRun.NewDataDir();
        // The fake sign-in takes its id and names from these variables, and the screen printed
        // next must already be the age screen.
        var screen = GameRun.PlayWith(Env("GAME_FB_ID", "4242", "GAME_FB_FIRST", "Ada", "GAME_FB_LAST", "Lovelace"), dir, "tap BtnFacebook", "show");
        Assert.Contains("AgeSelectionScreen", screen);
        Assert.Equal("4242", (string)User(dir)["facebookId"]);
        Assert.Equal("Ada", (string)User(dir)["firstName"]);
        Assert.Equal("Lovelace", (string)User(dir)["lastName"]);

        // A fresh directory keeps the refused attempt from seeing the first sign-in's save.
        var refused = GameRun.PlayWith(Env("GAME_FB_REFUSE", "1"), GameRun.NewDataDir(), "tap BtnFacebook", "show");
        Assert.Contains("IntroScreen", refused);
        Assert.Contains("BodyLabel \"Could not connect. Please try again later.\"", refused);
    }

    [Fact]
    public void ConnectButtonRewardsTheFirstSignInOnly()
    {
        var dir = Player();
        // ButtonOne accepts the connect prompt, which leads to the thanks popup. After the second
        // ButtonOne, the last printed OptionsScreen must no longer offer BtnConnect.
        var screen = GameRun.Play(dir, "tap BtnOptions", "tap BtnConnect", "show", "tap ButtonOne", "show", "tap ButtonOne", "show");
        Assert.Contains("BodyLabel \"Connect to race with your friends?\"", screen);
        Assert.Contains("BodyLabel \"Thanks for connecting! Here is a reward.\"", screen);
        Assert.DoesNotContain("BtnConnect", screen.Substring(screen.LastIndexOf("OptionsScreen")));
        // The first connect raised premium from 10 to 35, a reward of 25.
        Assert.Equal(35, (int)User(dir)["premium"]);

        // The same save on a new install (no sign-in kept on the device) starts on the intro; as a guest it connects again.
        var prefs = JObject.Parse(Read(dir, "playerprefs.json"));
        // Only the device key is dropped, and the save keeps what the first connect recorded, so
        // premium stays at 35 below.
        prefs.Remove("facebook.id");
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"), prefs.ToString());
        var again = GameRun.Play(dir, "tap BtnGuest", "tap BtnOptions", "tap BtnConnect", "tap ButtonOne", "show");
        Assert.Contains("BodyLabel \"You are logged in again!\"", again);
        // It is still 35, so reconnecting with the same save pays nothing more.
        Assert.Equal(35, (int)User(dir)["premium"]);
    }

    [Fact]
    public void InviteSignsInFirstThenSendsTheRequest()
    {
        var dir = Player();
        // Friends are given as comma-separated id:name pairs, and the request below must go to ids
        // 7 and 8.
        var env = Env("GAME_FB_FRIENDS", "7:Bo,8:Cy");
        // With no stored sign-in, the first tap only logs in, so no app request may appear yet.
        GameRun.PlayWith(env, dir, "tap BtnAskFriends");
        Assert.Contains("[FB] login as", Read(dir, "stderr.log"));
        Assert.DoesNotContain("[FB] app request", Read(dir, "stderr.log"));
        // Now that the sign-in is stored, the same tap sends the request.
        GameRun.PlayWith(env, dir, "tap BtnAskFriends");
        Assert.Contains("[FB] app request \"Join my crew!\": \"Come race with me in Crew Race!\" -> {\"request\":\"1\",\"to\":[\"7\",\"8\"]}", Read(dir, "stderr.log"));
    }

    [Fact]
    public void SupportOpensWithPermissionsAndAsksForThemWhenDenied()
    {
        var dir = Player();
        // Permissions are granted by default, so the FAQ opens, and accepting the popup from
        // BtnTweet logs the URL being opened.
        GameRun.Play(dir, "tap BtnOptions", "tap BtnSupport", "tap BtnFaq", "tap BtnTweet", "tap ButtonOne");
        var log = Read(dir, "stderr.log");
        Assert.Contains("[Helpshift] showFAQs", log);
        Assert.Contains("OpenURL: http://twitter.com/examplegame", log);

        var denied = Player();
        // GAME_DENY_PERMISSIONS makes the device refuse. The conversation button then shows the
        // permissions popup instead of the FAQ, and accepting it logs a permission request on the
        // device.
        var screen = GameRun.PlayWith(Env("GAME_DENY_PERMISSIONS", "1"), denied, "tap BtnOptions", "tap BtnSupport", "tap BtnConversation", "show", "tap ButtonOne");
        Assert.Contains("TitleLabel \"Permissions Needed\"", screen);
        Assert.DoesNotContain("[Helpshift] showFAQs", Read(denied, "stderr.log"));
        Assert.Contains("\"event\":\"permissions_requested\"", Read(denied, "device.log"));
    }

    [Fact]
    public void ShareWritesTheScreenshotAndIdsAreKept()
    {
        var dir = Player();
        GameRun.Play(dir, "tap BtnShare");
        var share = Regex.Match(Read(dir, "device.log"), "\"event\":\"share\".*\"android.intent.extra.STREAM\":\"file://([^\"]+)\"");
        Assert.True(share.Success);
        Assert.True(new FileInfo(share.Groups[1].Value).Length > 0);
        // Match.Value is empty when nothing matches, so NotEmpty also checks that the ids were
        // logged. The second launch must log the same text.
        var ids = Regex.Match(Read(dir, "stderr.log"), " gaid=(\\S+) aid=(\\S+)").Value;
        Assert.NotEmpty(ids);
        GameRun.Play(dir, "show");
        Assert.Contains(ids, Read(dir, "stderr.log"));
    }
}
