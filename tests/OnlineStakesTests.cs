/*
 * Tests online play: the region, global and league leaderboards, server-granted awards and stakes
 * races. Most tests start an in-process GameServer, seed it through HTTP calls or AddAward, and
 * point the player at it with GAME_HOSTS. They then check the screens, save.json and what the
 * server recorded. Other tests drive the leaderboard screen script and LeaderboardInterface's
 * raw-board conversion directly, reaching their private methods by reflection. Env also fixes an
 * en_US locale, so the child formats numbers with comma separators such as "10,000", as the
 * assertions expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using LorleZa.Leaderboard;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

[Collection("InProcess")]
public class OnlineStakesTests
{
    // A returning player with a tier 1 adult boat, in the US; a win streak makes the stakes opponents (sized on the boat) weaker below 0, stronger above.
    public static string Returning(long cash, int winStreak = 0)
    {
        var dir = GameRun.NewDataDir();
        // Any non-zero streak, negative ones included, gives the tier-1 boat a jockey name and 350
        // in all four attributes.
        var strong = winStreak == 0 ? "" : ",\"jockeyname\":\"Rower1\",\"attr1\":350,\"attr2\":350,\"attr3\":350,\"attr4\":350";
        // Builds ten boats keyed "1" to "10", with tier equal to the key. Only tier 1 is ADULT,
        // and every boat has upgrade level 1 in slots 1 to 7.
        var boats = string.Join(",", Enumerable.Range(1, 10).Select(t => "\"" + t + "\":{\"tier\":" + t + ",\"lifeStage\":\"" + (t == 1 ? "ADULT\"" + strong : "UNBORN\"")
            + ",\"upgradeLevelIndexes\":{\"1\":1,\"2\":1,\"3\":1,\"4\":1,\"5\":1,\"6\":1,\"7\":1},\"stats\":{}}"));
        File.WriteAllText(Path.Combine(dir, "save.json"), "{\"user\":{\"isNewUser\":false,\"age\":21,\"ftuePhaseIndex\":5,\"nickName\":\"Rower1\",\"winStreak\":" + winStreak + ",\"cash\":" + cash
            + "},\"horseManagerRecord\":{\"horses\":{" + boats + "},\"activeHorseTier\":1}}");
        return dir;
    }

    static Dictionary<string, string> Env(string hosts) { return new Dictionary<string, string> { ["GAME_HOSTS"] = hosts, ["LANG"] = "en_US.UTF-8", ["LC_ALL"] = "en_US.UTF-8" }; }

    static JObject Call(GameServer s, string service, string action, object payload)
    {
        // Posts {action, payload} as JSON to /prod/{service} on loopback. It blocks on .Result for
        // both the response and its body, then returns the parsed reply.
        using (var c = new HttpClient())
            return JObject.Parse(c.PostAsync("http://127.0.0.1:" + s.Port + "/prod/" + service,
                new StringContent(JsonConvert.SerializeObject(new { action, payload }))).Result.Content.ReadAsStringAsync().Result);
    }

    static void Score(GameServer s, string user, long score, string country = "US", long tier = 1)
    {
        // Metadata is sent as a JSON string nested inside the entry, matching the string metadata
        // the raw entries carry.
        var meta = JsonConvert.SerializeObject(new LeaderboardInterface.Metadata { nickName = "Nick" + user, tier = (int)tier });
        Call(s, "leaderboard", "postscores", new { scores = new[] { new { epochTime = 0, userId = user, shard = 1, country, tier, racesRun = 1, score, metadata = meta } } });
    }

    static long Saved(string dir, string key) { return (long)JObject.Parse(File.ReadAllText(Path.Combine(dir, "save.json")))["user"][key]; }

    [Fact]
    public void LeaderboardShowsRegionAndGlobalBoardsWithTiesAndEmptyLeague()
    {
        using (var s = GameServer.Start())
        {
            // a and b tie on 900, so both rank 1, and c ranks 2, the next rank after the tie. d is
            // in FR, so it appears only on the global board, where it ranks 1 and c moves to 3.
            Score(s, "a", 900);
            Score(s, "b", 900);
            Score(s, "c", 400);
            Score(s, "d", 1200, "FR");
            var screen = GameRun.PlayWith(Env(s.Hosts), Returning(1000), "tap BtnSeasonCompetition", "wait 2", "show", "tap GLobalButton", "show", "tap LeagueButton", "show");
            // Skip(1) drops the text before the first leaderboard dump. The three shows become
            // tabs[0] for region, tabs[1] for global and tabs[2] for league.
            var tabs = screen.Split("OnlineStakesLeaderboard\n").Skip(1).ToArray();
            Assert.Contains("PagingHeaderLabel \"REGION - Live\"", tabs[0]);
            Assert.Contains("RegionNameLabel \"US\"", tabs[0]);
            Assert.Contains("SeasonTitle \"Season " + s.Season() + " - Live\"", tabs[0]);
            Assert.Contains("TimerLabel \"Ends in ", tabs[0]);
            Assert.Contains("RankLabel \"1\"\n    NameLabel \"Nicka\"", tabs[0]);
            Assert.Contains("RankLabel \"1\"\n    NameLabel \"Nickb\"", tabs[0]);
            Assert.Contains("RankLabel \"2\"\n    NameLabel \"Nickc\"", tabs[0]);
            Assert.DoesNotContain("Nickd", tabs[0]);
            Assert.Contains("CashLabel \"10,000\"", tabs[0]);
            Assert.Contains("CashLabel \"20,000\"", tabs[1]);
            Assert.Contains("RankLabel \"1\"\n    NameLabel \"Nickd\"", tabs[1]);
            Assert.Contains("RankLabel \"3\"\n    NameLabel \"Nickc\"", tabs[1]);
            // The player has no score this season, so their own row on the global board shows the
            // rank "-".
            Assert.Contains("Row [button]\n    RankLabel \"-\"\n    NameLabel \"Rower1\"", tabs[1]);
            Assert.Contains("You have not raced online this season.", tabs[2]);
        }
    }

    [Fact]
    public void TapjoyAwardsAreCreditedAndClaimedOnce()
    {
        using (var s = GameServer.Start())
        {
            // Only this award is expected to be claimed. The next one shares its type but carries
            // only a gems amount, and the third has a different type.
            var tapjoy = s.AddAward(new GameServer.Award { type = "tapjoy", awards = new Dictionary<string, long> { ["cash"] = 500, ["premium"] = 3 } });
            var gems = s.AddAward(new GameServer.Award { type = "tapjoy", awards = new Dictionary<string, long> { ["gems"] = 9 } });
            var prize = s.AddAward(new GameServer.Award { type = "leaderboard", awards = new Dictionary<string, long> { ["premium"] = 7 } });
            var dir = Returning(1000);
            GameRun.PlayWith(Env(s.Hosts), dir, "wait 2");
            // 1000 starting cash plus the claimed 500.
            Assert.Equal(1500, Saved(dir, "cash"));
            Assert.True(tapjoy.claimed);
            Assert.False(gems.claimed);
            Assert.False(prize.claimed);
            var premium = Saved(dir, "premium");
            // A second run against the same server must credit nothing more, because the claimed
            // award is not paid again.
            GameRun.PlayWith(Env(s.Hosts), dir, "wait 2");
            Assert.Equal(1500, Saved(dir, "cash"));
            Assert.Equal(premium, Saved(dir, "premium"));
        }
    }

    [Fact]
    public void ARefusedClaimCreditsNothing()
    {
        // A server that lists a pending tapjoy award but refuses every other call, the claim among them.
        var t = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        t.Start();
        var port = ((System.Net.IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        var l = new System.Net.HttpListener();
        l.Prefixes.Add("http://127.0.0.1:" + port + "/");
        l.Start();
        // The background thread does not keep the test process alive. The empty catch swallows the
        // error from GetContext once the listener is closed, and IsListening then ends the loop.
        new System.Threading.Thread(() =>
        {
            while (l.IsListening)
                try
                {
                    var c = l.GetContext();
                    // Only a getpendingawards request gets a success reply listing one award.
                    // Every other action, including the claim, gets a SYSTEM error.
                    var pending = new StreamReader(c.Request.InputStream).ReadToEnd().Contains("getpendingawards");
                    c.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes(pending
                        ? "{\"errorType\":\"SUCCESS\",\"errorMessage\":\"\",\"payload\":{\"awards\":[{\"type\":\"tapjoy\",\"id\":\"a1\",\"awards\":{\"cash\":500},\"metadata\":null}]}}"
                        : "{\"errorType\":\"SYSTEM\",\"errorMessage\":\"down\",\"payload\":{}}"));
                    c.Response.Close();
                }
                catch { }
        }) { IsBackground = true }.Start();
        var dir = Returning(1000);
        GameRun.PlayWith(Env(string.Join(",", GameServer.HostNames.Select(h => h + "=127.0.0.1:" + port))), dir, "wait 2");
        l.Close();
        // The listed award was never successfully claimed, so cash stays at 1000.
        Assert.Equal(1000, Saved(dir, "cash"));
        Assert.Contains("Claim award failed", File.ReadAllText(Path.Combine(dir, "stderr.log")));
    }

    [Fact]
    public void ServerDownKeepsTheLeaderboardLoadingAndCreditsNothing()
    {
        var dir = Returning(1000);
        // Starting and then disposing a server leaves host settings that point at nothing, and the
        // award added before disposal must not reach the player.
        var down = GameServer.Start();
        down.AddAward(new GameServer.Award { type = "tapjoy", awards = new Dictionary<string, long> { ["cash"] = 500 } });
        down.Dispose();
        var screen = GameRun.PlayWith(Env(down.Hosts), dir, "tap BtnSeasonCompetition", "wait 5", "show");
        Assert.Contains("ScrimMessage \"Loading leaderboards...\"", screen);
        Assert.DoesNotContain("SeasonTitle \"Season", screen);
        Assert.Equal(1000, Saved(dir, "cash"));
    }

    public static readonly string[] ToStakes = { "tap BtnSeasonCompetition", "tap GoRaceButton", "tap StakesButton1", "wait 8" };
    public static readonly string[] RaceAndContinue = { "wait 12", "tap BoostButton", "wait 60", "show", "tap ContinueButton" };

    static string MediumStakesRace(GameServer s, string dir, params string[] then)
    {
        // Chooses the medium bet and shows the intro screen before the race runs.
        return GameRun.PlayWith(Env(s.Hosts), dir, ToStakes.Concat(new[] { "tap MediumBetButton", "show" }).Concat(RaceAndContinue).Concat(then).ToArray());
    }

    static long PostedTotal(GameServer s, string screen)
    {
        // Reads the first two-space-indented Total value and strips its commas, so "1,250" becomes
        // 1250.
        var total = long.Parse(screen.Split("  Total \"")[1].Split('"')[0].Replace(",", ""));
        // The server must hold exactly one score for the current season, and it must equal the
        // shown total.
        Assert.Equal(total, Assert.Single(s.Scores(s.Season())).score);
        // The player's row in the last leaderboard dump must show the same total, formatted with
        // "#,0".
        Assert.Contains("NameLabel \"Rower1\"\n    TierLabel \"Tier 1\"\n    ScoreLabel \"" + total.ToString("#,0") + "\"", screen.Split("OnlineStakesLeaderboard\n").Last());
        return total;
    }

    [Fact]
    public void StakesRaceChargesTheWagerPostsTheScoreAndInsuresALoss()
    {
        using (var s = GameServer.Start())
        {
            // A streak of 5 makes the opponents stronger, so the race is expected to be lost.
            var dir = Returning(5000, 5);
            var screen = MediumStakesRace(s, dir, "show", "tap WatchAdButton", "tap ButtonOne", "wait 2", "show");
            var intro = screen.Split("OnlineRaceIntroScreen\n")[1];
            Assert.Contains("Label \"MEDIUM\"\n    BetLabel \"1,500\"\n    WinLabel", intro);
            // SelectedObject must appear three lines after the MEDIUM label, after the bet and win
            // lines, which marks MEDIUM as the chosen stake.
            Assert.Matches("MEDIUM\"\n.*\n.*\n    SelectedObject", intro);
            Assert.Contains("Winnings \"0\"", screen);
            Assert.Contains("WatchAdButton [button]", screen);
            Assert.Contains("CashLabel \"750\"", screen);
            // A loss is charged the 1,500 bet, gets the posted total, and gets 750 back from the
            // ad, half the bet.
            Assert.Equal(5000 - 1500 + PostedTotal(s, screen) + 750, Saved(dir, "cash"));
        }
    }

    [Fact]
    public void NoEnergyForAStakesRaceOffersARefillThatAnswersUnpaid()
    {
        using (var s = GameServer.Start())
        {
            var dir = GameRun.NewDataDir();
            // No boats are saved here, and energy starts at 0.
            File.WriteAllText(Path.Combine(dir, "save.json"), "{\"user\":{\"isNewUser\":false,\"age\":21,\"ftuePhaseIndex\":5,\"energy\":0,\"firstTimeEnergyGrant\":true,\"isFirstTimeEnergyBundleAvailable\":false}}");
            var screen = GameRun.PlayWith(Env(s.Hosts), dir, "tap BtnSeasonCompetition", "tap GoRaceButton", "tap StakesButton1", "show", "tap ButtonOne", "show");
            Assert.Contains("BodyLabel \"Your crew needs more energy for this race. Refill now?\"\n  ButtonOne [button]\n    Label \"Refill Now\"", screen);
            Assert.Contains("Refill failed: ", screen);
        }
    }

    [Fact]
    public void StakesWinPaysTheBetByTheShownOdds()
    {
        using (var s = GameServer.Start())
        {
            // A streak of -5 makes the opponents weaker, so the race is expected to be won.
            var dir = Returning(5000, -5);
            var screen = MediumStakesRace(s, dir, "wait 2", "show");
            var odds = System.Text.RegularExpressions.Regex.Match(screen, "InfoLabel \"Rower1\"\n  OddsLabel \"(\\d):(\\d)\"").Groups;
            // The payout is the bet plus the bet times a/b, using integer division. For example,
            // odds 3:2 give 1500 + 4500 / 2 = 3750, shown as "3,750". The pattern reads only
            // single-digit odds.
            var pays = (1500 + 1500 * int.Parse(odds[1].Value) / int.Parse(odds[2].Value)).ToString("#,0");
            Assert.Contains("MEDIUM\"\n    BetLabel \"1,500\"\n    WinLabel \"" + pays + "\"", screen);
            Assert.Contains("Winnings \"" + pays + "\"", screen);
            Assert.DoesNotContain("WatchAdButton", screen);
            Assert.Equal(5000 - 1500 + PostedTotal(s, screen), Saved(dir, "cash"));
        }
    }

    [Fact]
    public void LeaderboardScreenFillsItsRowsFromALongRegionBoardWhenThereIsNoLeagueBoard()
    {
        var screen = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/OnlineStakesLeaderboard"));
        var script = screen.GetComponent<OnlineStakesLeaderboardScreenScript>();
        // There are 60 entries with rank r and score 100 - r, and only rank 1 is marked as the
        // player's own.
        var region = new LeaderboardInterface.Leaderboard { type = LeaderboardInterface.LeaderboardType.Region, isForCurrentWeek = true, entries = Enumerable.Range(1, 60).Select(r =>
            new LeaderboardInterface.LeaderboardEntry { rank = r, score = 100 - r, isOwnEntry = r == 1, metadata = new LeaderboardInterface.Metadata { nickName = "n" + r } }).ToList() };
        var live = new Dictionary<LeaderboardInterface.LeaderboardType, LeaderboardInterface.Leaderboard> { [region.type] = region };
        // Invokes private instance methods of the script by name.
        Action<string, object[]> call = (name, args) => typeof(OnlineStakesLeaderboardScreenScript).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(script, args);
        call("CreateEmptyRows", null);
        // The first dictionary holds only a region board and the second is empty. The screen is
        // expected to show the region board because there is no league board.
        call("ListOfLeaderboards", new object[] { live, new Dictionary<LeaderboardInterface.LeaderboardType, LeaderboardInterface.Leaderboard>() });
        Assert.Equal("REGION - LIVE", script.PagingHeaderLabel.text);
        var rows = screen.transform.Find("ScrollView/RowMount");
        // Only 50 of the 60 entries get rows, in entry order, so row 49 is entry 50.
        Assert.Equal(50, rows.childCount);
        Assert.Equal("n50", rows.GetChild(49).GetComponent<LeaderboardRow>().NameLabel.text);
    }

    static List<LeaderboardInterface.Leaderboard> Convert(params Leaderboard[] raw)
    {
        // fromRawLeaderboards is private and static, so it is reached by reflection with a null
        // target.
        var m = typeof(LeaderboardInterface).GetMethod("fromRawLeaderboards", BindingFlags.NonPublic | BindingFlags.Static);
        return (List<LeaderboardInterface.Leaderboard>)m.Invoke(null, new object[] { raw.ToList() });
    }

    static Leaderboard Raw(string type, long period, long shard, params long[] scores)
    {
        // prizesAwarded is true only for periods below 7. There are two prize entries, so a third
        // prize reads as zero. Each entry's nickname is "n" plus its score.
        return new Leaderboard { leaderboardType = type, periodId = period, shard = shard, division = "US", expiration = 1000, prizesAwarded = period < 7,
            prizes = new List<Dictionary<string, long>> { new Dictionary<string, long> { ["cash"] = 50, ["premium"] = 2 }, new Dictionary<string, long> { ["premium"] = 1 } },
            entries = scores.Select(x => new LeaderboardEntry { score = x, country = "US", metadata = "{\"nickName\":\"n" + x + "\"}" }).ToList() };
    }

    [Fact]
    public void BoardConversionRanksTiesKeepsTwoPeriodsAndReadsPrizes()
    {
        // The cohort board for period 7 and the region board for period 6 are expected to be the
        // only two returned. The shard and team boards are dropped.
        var boards = Convert(Raw("cohort", 7, 1, 30, 30, 20, 10, 10), Raw("region", 6, 1, 5), Raw("shard", 5, 1, 1), Raw("shard", 7, 2, 1), Raw("team", 7, 1, 1));
        Assert.Equal(2, boards.Count);
        var league = boards[0];
        Assert.Equal(LeaderboardInterface.LeaderboardType.League, league.type);
        Assert.True(league.isForCurrentWeek);
        // Scores 30, 30, 20, 10 and 10 give ranks 1, 1, 2, 3, 3: tied scores share a rank, and the
        // next score takes the next number.
        Assert.Equal(new[] { 1, 1, 2, 3, 3 }, league.entries.Select(e => e.rank));
        Assert.Equal("n20", league.entries[2].metadata.nickName);
        Assert.Equal(50, league.firstPrize.cash);
        Assert.Equal(1, league.secondPrize.premium);
        Assert.Equal(0, league.thirdPrize.cash + league.thirdPrize.premium);
        // The season is the raw periodId.
        Assert.Equal(7, league.season);
        var region = boards[1];
        // Period 6 is not the current week, and prizesAwarded is true because 6 is below 7.
        Assert.False(region.isForCurrentWeek);
        Assert.True(region.prizesAwarded);
        Assert.Equal("US", region.region);
    }
}
