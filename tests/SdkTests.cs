/*
 * Runs the game's SDK sample scene and the game itself against a local fake server that each test
 * starts, then checks the printed screens, the stderr log, device.log and what the server
 * recorded. Each run gets its command list from Demo or from the test itself, and GAME_HOSTS
 * points it at that server. Several tests start the game twice in one data directory, so player
 * prefs, the profile or the cached remote config written by the first run are what the second run
 * reads. The tests in SdkCallTests instead call the SDK classes in-process and pump their
 * callbacks by hand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DravaRio;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

public class SdkTests
{
    /// <summary>
    /// Each run gets one environment variable, GAME_HOSTS, set to the running server's Hosts, so
    /// the game talks to this fake server and not a real one.
    /// </summary>
    static Dictionary<string, string> Hosts(GameServer s) { return new Dictionary<string, string> { ["GAME_HOSTS"] = s.Hosts }; }

    /// <summary>
    /// Runs the sample scene with each button name turned into a "tap" command in the given order.
    /// A final "show" is appended so the returned text ends with the screen after the last tap,
    /// where the result messages are checked.
    /// </summary>
    static string Demo(GameServer s, string dir, params string[] taps)
    {
        return GameRun.Run(" --scene SampleRunner", Hosts(s), dir, taps.Select(t => "tap " + t).Concat(new[] { "show" }).ToArray());
    }

    /// <summary>
    /// Reads what the game wrote to stderr.log in the run's data directory; the analytics and SDK
    /// lines checked below are written there.
    /// </summary>
    static string Log(string dir) { return File.ReadAllText(Path.Combine(dir, "stderr.log")); }

    [Fact]
    public void DemoButtonsMakeTheirCallsAndLogTheResults()
    {
        using (var s = GameServer.Start())
        {
            // Channel 21 is preset so that the Get Channel Data button receives this exact JSON,
            // which the assertion on the "Channel Data retrieved" line expects to see echoed back
            // unchanged.
            s.Channels[21] = "{\"content\":[{\"demo\":{\"n\":7}}]}";
            var dir = GameRun.NewDataDir();
            // The order matters: each ad container's Init tap comes before its Load or Show tap,
            // and a slash selects a button inside the named container.
            var screen = Demo(s, dir, "Button_Player_Id", "Button_Test_Receipt_Upload", "Button_Get_Channel_Data", "Button_Initialize",
                "Button_Buy_10_Apples", "Container_Ads_Rewarded_Video/Button_1_Init", "Container_Ads_Rewarded_Video/Button_2_Show",
                "Container_Ads_Interstitials/Button_1_Init", "Container_Ads_Interstitials/Button_2_Load", "Container_Ads_Interstitials/Button_3_Show",
                "Button_Show_Faq", "Button_Show_App_Review", "Button_Status_Write_External_Storage", "Button_Show_Native_Alert", "Button_In_5_Seconds");
            Assert.Contains("[DravaRioSDK] Test device: False / [DravaRioSDK] Registration message: registered", screen);
            Assert.Contains("User ID set as: johnSilverSmith", screen);
            Assert.Contains("Channel Data retrieved: {\"content\":[{\"demo\":{\"n\":7}}]}", screen);
            Assert.Contains("[Purchasing] Initialization successful!", screen);
            Assert.Contains("Failed to purchase apples_10 with reason: PaymentDeclined", screen);
            Assert.Contains("reward: 1 Virtual Item", screen);
            Assert.Contains("[Ads] Interstitial ad successfully shown", screen);
            Assert.Contains("Show Help success: True", screen);
            Assert.Contains("[Customer Support] App review Close", screen);
            Assert.Contains("WRITE_EXTERNAL_STORAGE status: Success", screen);
            Assert.Contains("Native Alert response: Yes", screen);
            // The five-second button is checked through device.log, where the scheduled item is
            // expected to carry delaySeconds 5.
            Assert.Contains("\"delaySeconds\":5,", File.ReadAllText(Path.Combine(dir, "device.log")));
            // Exactly one receipt reaches the server, from the receipt upload button, with the
            // transaction id and platform checked below.
            var receipt = Assert.Single(s.Receipts);
            Assert.Equal("22222-333333-444444", (string)receipt["transaction"]);
            Assert.Equal("android", (string)receipt["platform"]);
            // The whole run registers the device with the server exactly once, even though many
            // buttons call the SDK.
            Assert.Single(s.Devices);
        }
    }

    /// <summary>
    /// Runs the same purchase buttons twice: once as an ordinary install and once as an install the
    /// server lists as a test device. The logs must show normal revenue events for the first run
    /// and only test revenue events for the second.
    /// </summary>
    [Fact]
    public void IapTrackingFollowsModeAndTestDevice()
    {
        using (var s = GameServer.Start())
        {
            var plain = GameRun.NewDataDir();
            Demo(s, plain, "Button_Manual_Iap", "Button_Auto_Test_Mode_Iap");
            // The install id is added to the server's test devices before the second run starts,
            // so the registration in that run can report test_device=True.
            s.TestDevices.Add("test-install");
            var tester = GameRun.NewDataDir();
            // The prefs file is seeded with the install id before the first start, so the tester
            // run uses the id the server already lists.
            File.WriteAllText(Path.Combine(tester, "playerprefs.json"), "{\"dravario.sdk.install_id\":\"test-install\"}");
            Demo(s, tester, "Button_Auto_Test_Mode_Iap");
            var log = Log(plain);
            Assert.Contains("[Omniata] revenue_fail", log);
            Assert.Contains("evtname_sub=VerificationFailed", log);
            Assert.Contains("[Omniata] om_revenue uid=", log);
            Assert.Contains("evtname=buy_iap", log);
            log = Log(tester);
            Assert.Contains("test_device=True", log);
            Assert.Contains("[Omniata] revenue_test", log);
            // A test device must send neither om_revenue nor the buy_iap event; a shared substring
            // check covers both lines.
            Assert.DoesNotContain("om_revenue", log);
            Assert.DoesNotContain("evtname=buy_iap", log);
        }
    }

    [Fact]
    public void ProfileIsKeptForTheNextStart()
    {
        using (var s = GameServer.Start())
        {
            var dir = GameRun.NewDataDir();
            // The first run sets the in-game name and country, then sets an alliance name and
            // removes it again. The second run, with no taps, must start with that profile.
            Demo(s, dir, "Button_In_Game_Name", "Button_Country", "Button_Alliance_Name", "Button_Remove_Alliance_Name");
            Demo(s, dir);
            // The assertions expect the session_start line to carry the profile from the first
            // run, with first_time_launch=0 because this is not the first launch.
            var start = Log(dir).Split('\n').First(l => l.StartsWith("[Omniata] session_start"));
            Assert.Contains("ingame_name=newYorkMadness99", start);
            Assert.Contains("country=US", start);
            Assert.DoesNotContain("alliance_name", start);
            Assert.Contains("first_time_launch=0", start);
        }
    }

    [Fact]
    public void RemoteConfigIsFetchedAfterARaceCachedAndRefusedWhenTampered()
    {
        // Intro taps that reach the online stakes screen, ending with "show" so the AllInBetButton
        // can be looked for.
        var stakesIntro = OnlineStakesTests.ToStakes.Concat(new[] { "show" }).ToArray();
        var dir = OnlineStakesTests.Returning(5000);
        var bundled = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "dynamic.json"));
        string down;
        using (var s = GameServer.Start())
        {
            // Channel 43 serves the bundled dynamic.json with all-in bets turned off.
            s.Channels[43] = bundled.Replace("\"allInBetsAllowedVersionTwo\": true", "\"allInBetsAllowedVersionTwo\": false");
            // The button is still present during this online run; the assertion expects the
            // fetched config to take effect only after the race.
            Assert.Contains("AllInBetButton", GameRun.PlayWith(Hosts(s), dir, stakesIntro.Concat(OnlineStakesTests.RaceAndContinue).ToArray()));
            // The server's hosts are kept after it is disposed, so the later runs point at a
            // server that no longer answers and must rely on the cache.
            down = s.Hosts;
        }
        var stash = Path.Combine(dir, "trashstash");
        var cached = JObject.Parse(File.ReadAllText(stash));
        // The cache file holds the fetched JSON under rawJson, and that JSON has the flag turned
        // off.
        Assert.Contains("\"allInBetsAllowedVersionTwo\":false", (string)cached["rawJson"]);
        // Offline, the cached config is applied and the all-in button is hidden.
        Assert.DoesNotContain("AllInBetButton", GameRun.PlayWith(new Dictionary<string, string> { ["GAME_HOSTS"] = down }, dir, stakesIntro));
        // Changing only the stored hash makes the cache fail its check. The game then falls back
        // to the bundled config, so the button returns and "Unexpected hash" is logged.
        cached["hash"] = "BAD";
        File.WriteAllText(stash, cached.ToString());
        Assert.Contains("AllInBetButton", GameRun.PlayWith(new Dictionary<string, string> { ["GAME_HOSTS"] = down }, dir, stakesIntro));
        Assert.Contains("Unexpected hash", Log(dir));
    }

    /// <summary>
    /// Passes if any one log line starts with head and contains every field with a space before it.
    /// For example, "step_number=3" must appear as " step_number=3" on that same line. A field
    /// given only up to "=" or as a prefix, such as "reward_id=basic_", checks for the key or the
    /// prefix and not for a full value.
    /// </summary>
    static void Sent(string log, string head, params string[] fields)
    {
        Assert.Contains(log.Split('\n'), l => l.StartsWith(head) && fields.All(f => l.Contains(" " + f)));
    }

    [Fact]
    public void TutorialBoxPurchaseTrainingAndRaceReachTheAnalyticsStandIns()
    {
        // The save has 40000 cash, 10 race crowns and a crown box last claimed two days ago. The
        // timestamp is written in UTC with a trailing Z.
        var dir = UpgradeRun.Dir("\"cash\":40000,\"raceCrowns\":10,\"lastCrownBoxClaimDate\":\"" + DateTime.UtcNow.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss") + "Z\"");
        var save = Path.Combine(dir, "save.json");
        // Moves the tutorial back from phase 1000 to phase 3, so the run passes through a tutorial
        // step and the om_ftue step_number=3 event can be sent.
        File.WriteAllText(save, File.ReadAllText(save).Replace("\"ftuePhaseIndex\":1000", "\"ftuePhaseIndex\":3"));
        // Loads this test assembly into the game through the .NET startup hook variable and sets
        // STORE_HOOK to "paid-unverified". Under this setting the assertions below expect the cash
        // pouch purchase to end in a verification failure.
        var unverified = new Dictionary<string, string> { ["DOTNET_STARTUP_HOOKS"] = typeof(SdkTests).Assembly.Location, ["STORE_HOOK"] = "paid-unverified" };
        GameRun.PlayWith(unverified, dir, "tap CloseButton", "tap MysteryBoxComponent", "tap TapButton", "tap AddCashButton", "tap crewrace.cash.pouch", "tap ButtonOne",
            "tap ButtonOne", "tap BtnClose", "tap BtnSpecials", "tap BreedingButton", "tap ButtonOne", "tap ConfirmButton", "tap ButtonOne", "tap TrainingButtons0",
            "tap StartTrainingButton", "tap BackButton", "tap BtnPlay", "tap PlayButton", "wait 3", "tap StartRaceButton", "tap BoostButton", "tap BoostButton", "wait 60");
        var log = Log(dir);
        Sent(log, "[Omniata] om_ftue uid=", "step_number=3", "ftue_version=-1", "total_ftue_game_time=");
        Sent(log, "[Adjust] event", "evtname=tutorial_complete");
        Sent(log, "[GameAnalytics] resource Source currency=", "itemType=MysteryBox");
        // The crate event must report the seeded soft-currency balance of 40000 alongside the
        // reward id prefix.
        Sent(log, "[Omniata] open_crate uid=", "reward_id=basic_", "hc_balance=10", "sc_balance=40000");
        Sent(log, "[Adjust] event", "evtname=custom_event", "reward_id=basic_", "evtname_sub=open_crate");
        Sent(log, "[GameAnalytics] design IAP:begin:crewrace.cash.pouch");
        Sent(log, "[Omniata] revenue_fail uid=", "sku=crewrace.cash.pouch", "iap_status=0");
        Sent(log, "[Adjust] event", "evtname_sub=VerificationFailed", "sku=crewrace.cash.pouch");
        Sent(log, "[GameAnalytics] design IAP:fail:Purchase could not be verified.");
        Sent(log, "[GameAnalytics] design FoalTraining:begin:training01");
        Sent(log, "[Omniata] horse_breed_training uid=", "horse_tier=2", "training_type=training01", "point_to_gain=4");
        Sent(log, "[Adjust] event", "training_type=training01", "evtname_sub=horse_breed_training");
        Sent(log, "[Omniata] race uid=", "action=Start", "race_id=11", "race_type=exhibitionrace", "energy_spend=1");
        Sent(log, "[Omniata] race uid=", "race_id=11", "start_bonus=", "odds_bonus=", "sc_gained=");
        Sent(log, "[Adjust] event", "race_id=11", "evtname_sub=race");
        Sent(log, "[Adjust] event", "evtname=level_progress", "current_level=11");
        Sent(log, "[GameAnalytics] progression Start 1Exhibition Race 1");
        // The race result is not fixed, so either a Complete or a Fail progression event is
        // accepted, as long as it names the same race.
        Assert.Matches("\\[GameAnalytics\\] progression (Complete|Fail) 1Exhibition Race 1", log);
    }

    [Fact]
    public void ConfigKeyIsParsedOrRefused()
    {
        // The config key is a JSON document with an API key, attribution tokens per platform,
        // customer support ids per platform and analytics keys for development and production.
        var json = "{\"tp_api_key\":\"k1\",\"attribution\":{\"primary_sdk\":\"ADJUST\",\"adjust\":{\"ios\":{\"app_token\":\"i\"},\"android\":{\"app_token\":\"a\",\"iap_buy\":\"b\"}}},"
            + "\"customersupport\":{\"api_key\":\"h\",\"domain\":\"d\",\"app_id\":{\"android\":\"x\",\"ios\":\"y\"}},\"analytics\":{\"omniata\":{\"org\":\"o\",\"android_dev_key\":\"dev\",\"android_prod_key\":\"prod\"}}}";
        var config = new DravaRioSDKConfig();
        // The key is passed as base64 of the UTF-8 JSON, the form InitFromConfigKeyString is
        // expected to decode.
        config.InitFromConfigKeyString(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
        Assert.True(config.IsValid);
        Assert.Equal("k1", config.TpApiKey);
        // The Android values ("a" and "x") are expected, so the current platform in this run is
        // Android.
        Assert.Equal("a", config.AppToken);
        Assert.Equal("x", config.HelpshiftAppId_CurrentPlatform);
        Assert.Equal("dev", config.OmniataApiKey);
        // The development key is returned until sandbox mode is turned off; after that the
        // production key is returned.
        config.SetSandboxMode(false);
        Assert.Equal("prod", config.OmniataApiKey);

        var partial = new DravaRioSDKConfig();
        // A key with only tp_api_key still sets that value, but the config is not valid.
        partial.InitFromConfigKeyString(Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"tp_api_key\":\"k2\"}")));
        Assert.Equal("k2", partial.TpApiKey);
        Assert.False(partial.IsValid);
        var broken = new DravaRioSDKConfig();
        // Input that is not base64 leaves the config invalid. If it threw instead, the test would
        // fail here.
        broken.InitFromConfigKeyString("not base64!");
        Assert.False(broken.IsValid);
    }
}

// The SDK-facing game classes called directly.
[Collection("InProcess")]
public class SdkCallTests
{
    /// <summary>
    /// The class shares the InProcess xUnit collection, so its tests do not run in parallel with
    /// other tests in that collection that touch the same in-process game state.
    /// </summary>
    [Fact]
    public void WebApiHandsOnlySuccessStatusesToTheSuccessCallback()
    {
        using (var s = GameServer.Start())
        {
            s.Channels[21] = "{\"content\":[]}";
            var got = new List<string>();
            string host = "http://127.0.0.1:" + s.Port;
            // Three requests: an existing channel, an unknown path, and a device registration with
            // an empty tpdid that the server refuses. Only the first may reach a success callback.
            TTWebApi.Get<JObject>(host + "/channel?api_key=k&channel_id=21", a => got.Add("channel ok"), () => got.Add("channel failed"));
            TTWebApi.Get<JObject>(host + "/nothing", a => got.Add("missing ok"), () => got.Add("missing failed"));
            TTWebApi.Call<object, JObject>(host + "/devices", new { tpdid = "" }, a => got.Add("refused ok"), () => got.Add("refused failed"));
            // A single pump of the HTTP manager is expected to deliver all three callbacks.
            BestHTTP.HTTPManager.OnUpdate();
            // The results are sorted because callback order is not fixed; "channel ok", "missing
            // failed" and "refused failed" sort in that order.
            Assert.Equal(new[] { "channel ok", "missing failed", "refused failed" }, got.OrderBy(g => g));
        }
    }

    [Fact]
    public void NotificationCheckTakesOneAnswerPerRequest()
    {
        // Each check registers one callback, and the next notification count answers only the
        // callback waiting at that moment.
        var support = new UnityEngine.GameObject("Support").AddComponent<TTCustomerSupportManager>();
        var answers = new List<string>();
        support.CheckForNewConversationMessages(some => answers.Add("first " + some));
        // RequireReceiver makes Unity report an error if no component on the SDK object handles
        // the message. A count of "2" answers the first check with True.
        DravaRioSDK.Instance.gameObject.SendMessage("didReceiveNotificationCount", "2", UnityEngine.SendMessageOptions.RequireReceiver);
        support.CheckForNewConversationMessages(some => answers.Add("second " + some));
        DravaRioSDK.Instance.gameObject.SendMessage("didReceiveNotificationCount", "0", UnityEngine.SendMessageOptions.RequireReceiver);
        // The first callback runs only once: it does not also receive the second answer of "0".
        Assert.Equal(new[] { "first True", "second False" }, answers);
    }
}
