/*
 * Each test writes a save, and optionally player prefs, into a fresh data directory, drives the
 * game through GameRun with tap, wait and show commands, and checks the printed screens. It then
 * reads the saved user back to check the balances. The helpers cut the output into one screen per
 * show, read the place from a screen and give the expected race prize for each place. The tests
 * cover the daily boat race, its replays, the seventh-day box, the crown box with its cooldown and
 * ad speedup, weighted box draws, the reward popup and the collectible grid.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one at a time, never in parallel with each other.
/// </summary>
[Collection("InProcess")]
public class BonusTests
{
    static readonly string[] Places = { "", "1st", "2nd", "3rd", "4th", "5th", "6th" };

    /// <summary>
    /// The user fragment is spliced after a comma, so it must be one or more JSON members with no
    /// leading comma. The prefs file is written only when prefs are given.
    /// </summary>
    static string Player(string user, string prefs = null)
    {
        var dir = GameRun.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "save.json"), "{\"user\":{\"age\":21,\"isNewUser\":false,\"ftuePhaseIndex\":1000," + user + "}}");
        if (prefs != null) File.WriteAllText(Path.Combine(dir, "playerprefs.json"), prefs);
        return dir;
    }

    /// <summary>
    /// Gives UTC now minus secs as "yyyy-MM-dd HH:mm:ss" plus Z; for example, Ago(25 * 3600) is 25
    /// hours back.
    /// </summary>
    static string Ago(double secs) { return DateTime.UtcNow.AddSeconds(-secs).ToString("yyyy-MM-dd HH:mm:ss") + "Z"; }

    static JObject User(string dir) { return GameRun.User(dir); }

    // The screens printed by each `show`, in order.
    static string[] Screens(string output)
    {
        // Each screen is taken to start with the same line as the first one. For output
        // "HUD\nA\nHUD\nB\n", first is "HUD\n"; the split gives "", "A\n" and "B\n", and the empty
        // part is dropped, leaving "HUD\nA\n" and "HUD\nB\n".
        var first = output.Split('\n')[0] + "\n";
        return output.Split(first).Where(s => s.Length > 0).Select(s => first + s).ToArray();
    }

    /// <summary>
    /// Takes the first digit after PlaceLabel's opening quote, so PlaceLabel "3rd" gives 3. If no
    /// PlaceLabel is present, the group is empty and int.Parse throws FormatException.
    /// </summary>
    static int Place(string screen) { return int.Parse(Regex.Match(screen, "PlaceLabel \"(\\d)").Groups[1].Value); }

    /// <summary>
    /// First place pays 10 premium and no cash; second pays 50,000 cash, third 20,000, and every
    /// lower place 5,000.
    /// </summary>
    static (int cash, int premium) Prize(int place)
    {
        return place == 1 ? (0, 10) : place == 2 ? (50000, 0) : place == 3 ? (20000, 0) : (5000, 0);
    }

    [Fact]
    public void DailyBonusRaceOpensAfterADayAndPaysThePlace()
    {
        // The last bonus was 25 hours ago, more than a day, so the bonus opens with no debug pref.
        var dir = Player("\"lastBonusDate\":\"" + Ago(25 * 3600) + "\"");
        var s = Screens(GameRun.Play(dir, "show", "tap Button04", "wait 12", "show", "tap ContinueButton", "show"));
        Assert.Contains("DailyBonusScreen", s[0]);
        Assert.Contains("PICK A BOAT", s[0]);
        // Of the boats' place labels, picks the one under Horse4, the boat chosen by Button04. It
        // turns the label's single digit into a number by subtracting '0'.
        int place = Regex.Matches(s[1], "Horse(\\d) \\(boat\\)\n    Label \"(\\d)").Cast<Match>().Single(m => m.Groups[1].Value == "4").Groups[2].Value[0] - '0';
        Assert.Equal(place, Place(s[1]));
        for (int d = 1; d <= 7; d++) Assert.Contains("Label \"Day " + d + "\"", s[1]);
        Assert.Contains("CheckIcon (check)", s[1]);
        Assert.DoesNotContain("DailyBonusScreen", s[2]);
        var user = User(dir);
        Assert.Equal(Prize(place).cash, (int)user["cash"]);
        // The save sets no premium, so the expected balance is 10 plus whatever premium the place
        // pays.
        Assert.Equal(10 + Prize(place).premium, (int)user["premium"]);
        Assert.Equal(1, (int)user["consecutiveDaysPlayed"]);
        Assert.Contains("Your daily bonus is ready!", File.ReadAllText(Path.Combine(dir, "device.log")));
        // The bonus date is written back as the time of this run, so it lies within the last hour.
        Assert.True(DateTime.UtcNow - DateTime.Parse((string)user["lastBonusDate"]).ToUniversalTime() < TimeSpan.FromHours(1));
    }

    [Fact]
    public void PrizeTablePaysEachRaceAndReplaysCostThreeGoldPerAttempt()
    {
        // debug.forceDailyBonus opens the race even though the save has no lastBonusDate; the 30
        // premium pays for a replay.
        var dir = Player("\"premium\":30", "{\"debug.forceDailyBonus\":1}");
        var s = Screens(GameRun.Play(dir, "show", "tap Button01", "wait 12", "show", "tap PlayAgainButton", "wait 5", "show",
            "tap Button02", "wait 12", "show", "tap ContinueButton"));
        Assert.Contains("RaceWin1 \"10 Gold\"", s[0]);
        Assert.Contains("RaceWin2 \"50,000 Cash\"", s[0]);
        Assert.Contains("RaceWin3 \"20,000 Cash\"", s[0]);
        Assert.Contains("RaceWin4 \"5,000 Cash\"", s[0]);
        Assert.Contains("PlayAgainCostLabel \"3\"", s[1]);
        Assert.Contains("PICK A BOAT", s[2]);
        // After the second race, the replay cost shown has risen to 6.
        Assert.Contains("PlayAgainCostLabel \"6\"", s[3]);
        var a = Prize(Place(s[1]));
        var b = Prize(Place(s[3]));
        // "#,##0" formats 50000 as "50,000". A first place pays no cash, so the label must read
        // "10 Gold" instead.
        Assert.Matches("AmountWonLabel \"" + (a.cash > 0 ? a.cash.ToString("#,##0") + " Cash" : "10 Gold"), s[1]);
        var user = User(dir);
        Assert.Equal(a.cash + b.cash, (int)user["cash"]);
        // Only 3 is taken: one replay was bought, and the 6 shown after the second race is the
        // price of a replay that was never taken.
        Assert.Equal(30 - 3 + a.premium + b.premium, (int)user["premium"]);
    }

    [Fact]
    public void SeventhDayAwardsAMysteryBox()
    {
        // With 6 days already played and the bonus forced, this run is the seventh day.
        var dir = Player("\"consecutiveDaysPlayed\":6", "{\"debug.forceDailyBonus\":1}");
        var s = Screens(GameRun.Play(dir, "tap Button01", "wait 12", "show", "tap BoxIcon", "show", "tap TapButton",
            "tap PlayAgainButton", "wait 5", "tap Button02", "wait 12", "tap ContinueButton", "show"));
        Assert.Equal(7, Regex.Matches(s[0], "CheckIcon \\(check\\)").Count);
        Assert.Contains("Label \"Day 7\"", s[0]);
        Assert.Contains("PopupMysteryBox", s[1]);
        Assert.Contains("RewardLabels0", s[1]);
        Assert.DoesNotContain("PopupMysteryBox", s[2]); // the replay after the claim earns no second box
        // The replay does not count as another day, so the count stays at 7.
        Assert.Equal(7, (int)User(dir)["consecutiveDaysPlayed"]);

        // From 7 played days, the second week's row runs from Day 8 to Day 14 with one check. Day
        // 8 gives no box, so tapping BoxIcon opens nothing and Continue closes the bonus.
        var week2 = Screens(GameRun.Play(Player("\"consecutiveDaysPlayed\":7", "{\"debug.forceDailyBonus\":1}"),
            "tap Button01", "wait 12", "show", "tap BoxIcon", "tap ContinueButton", "show"));
        Assert.Contains("Label \"Day 8\"", week2[0]);
        Assert.Contains("Label \"Day 14\"", week2[0]);
        Assert.Equal(1, Regex.Matches(week2[0], "CheckIcon \\(check\\)").Count);
        Assert.DoesNotContain("PopupMysteryBox", week2[1]);
        Assert.DoesNotContain("DailyBonusScreen", week2[1]);
    }

    [Fact]
    public void FullCrownBarClaimsAndOpensABoxThatPaysAndResetsCrowns()
    {
        // A full bar of 10 crowns and a last claim two days ago make the box claimable at once.
        var dir = Player("\"raceCrowns\":10,\"lastCrownBoxClaimDate\":\"" + Ago(2 * 86400) + "\"");
        var s = Screens(GameRun.Play(dir, "show", "tap MysteryBoxComponent", "show", "tap TapButton", "show"));
        Assert.DoesNotContain("DailyBonusScreen", s[0]);
        Assert.Equal(10, Regex.Matches(s[0], "Segments\\d \\(crown\\)").Count);
        Assert.Contains("\"CLAIM\"", s[0]);
        // Pairs each reward icon of kind Cash or Gold with the amount label that follows it on the
        // next line.
        var rewards = Regex.Matches(s[1], "RewardIcons\\d \\((Cash|Gold)\\d+\\)\n  RewardLabels\\d \"([\\d,]+)\"").Cast<Match>().ToList();
        Assert.NotEmpty(rewards);
        // Adds the amounts of one kind after removing the thousands commas, so "50,000" counts as
        // 50000.
        int Sum(string kind) { return rewards.Where(m => m.Groups[1].Value == kind).Sum(m => int.Parse(m.Groups[2].Value.Replace(",", ""))); }
        Assert.DoesNotContain("PopupMysteryBox", s[2]);
        // Right after a claim, the new cooldown shows 23h 59m.
        Assert.Contains("CooldownLabel \"23h 59m\"", s[2]);
        var user = User(dir);
        // The save sets no cash, so all of the cash must come from the box; the premium is the
        // starting 10 plus the box's gold.
        Assert.Equal(Sum("Cash"), (int)user["cash"]);
        Assert.Equal(10 + Sum("Gold"), (int)user["premium"]);
        Assert.Equal(0, (int)user["raceCrowns"]);
    }

    [Fact]
    public void SpeedupPopupShowsTimeLeftAndWatchingAnAdTakesAnHourOff()
    {
        // The claim happened just now, so the box is cooling down and offers an ad instead of a
        // claim.
        var dir = Player("\"raceCrowns\":3,\"lastCrownBoxClaimDate\":\"" + Ago(0) + "\"");
        var s = Screens(GameRun.Play(dir, "show", "tap MysteryBoxComponent", "show", "tap WatchAdButton", "show"));
        Assert.Matches("CountdownLabel \"Available in 23h", s[1]);
        Assert.Contains("WatchAdButton [button]", s[1]);
        Assert.DoesNotContain("ClaimButton", s[1]);
        Assert.Matches("CountdownLabel \"Available in 22h", s[2]);
        Assert.Contains("Crate time cut by one hour!", s[2]);
    }

    [Fact]
    public void CrownBoxTimerRunsOutWithGameTimeThenTheBoxCanBeClaimed()
    {
        // The cooldown ends 150 seconds after start. The countdown shows 1 or 2 minutes depending
        // on how much time passes before the first show, and "wait 150" of game time runs the
        // timer out.
        var dir = Player("\"raceCrowns\":10,\"lastCrownBoxClaimDate\":\"" + Ago(86400 - 150) + "\"");
        var s = Screens(GameRun.Play(dir, "tap MysteryBoxComponent", "show", "wait 150", "show", "tap ClaimButton", "show"));
        Assert.Matches("CountdownLabel \"Available in [12]m", s[0]);
        Assert.DoesNotContain("ClaimButton", s[0]);
        Assert.DoesNotContain("WatchAdButton", s[1]);
        Assert.Contains("CLAIM", s[1]);
        Assert.Contains("PopupMysteryBox", s[2]);
        Assert.Contains("RewardLabels0", s[2]);
    }

    [Fact]
    public void BoxesAreDrawnByTheirClassWeights()
    {
        // Loads the box table into a TextAssetManager before creating the MysteryBoxManager, which
        // draws from that data.
        new GameObject("TextAssets").AddComponent<TextAssetManager>().MYSTERYBOX_DATA = (TextAsset)Resources.Load("Data/mysteryboxes", typeof(TextAsset));
        var boxes = new GameObject("Boxes").AddComponent<MysteryBoxManager>();
        // A fixed seed makes the 5000 draws repeat exactly from run to run.
        UnityEngine.Random.InitState(8);
        const int N = 5000;
        // Share of each box id over N draws. The bounds allow about three points around 50, 30, 15
        // and 5 percent.
        var basic = Enumerable.Range(0, N).Select(_ => boxes.GetBoxFromClass(CollectibleClass.Basic).Id).GroupBy(x => x).ToDictionary(g => g.Key, g => g.Count() / (double)N);
        Assert.InRange(basic["basic_cash_s"], 0.47, 0.53);
        Assert.InRange(basic["basic_cash_m"], 0.27, 0.33);
        Assert.InRange(basic["basic_premium"], 0.13, 0.17);
        Assert.InRange(basic["basic_mixed"], 0.04, 0.06);
        Assert.All(Enumerable.Range(0, 200), _ => Assert.Equal(CollectibleClass.Gold, boxes.GetBoxFromClass(CollectibleClass.Gold).Class));
        // HUD box levels should come out at about 70, 20 and 10 percent for Basic, Silver and
        // Gold.
        var levels = Enumerable.Range(0, N).Select(_ => boxes.GetHudMysteryBoxLevel()).GroupBy(x => x).ToDictionary(g => g.Key, g => g.Count() / (double)N);
        Assert.InRange(levels[CollectibleClass.Basic], 0.67, 0.73);
        Assert.InRange(levels[CollectibleClass.Silver], 0.18, 0.22);
        Assert.InRange(levels[CollectibleClass.Gold], 0.08, 0.12);
    }

    [Fact]
    public void RewardPopupShowsTheRewardWithItsReasonAndDoobersFlyOnCollect()
    {
        // Starting from 4 premium, the earned gold should leave 5 in the save.
        var dir = Player("\"premium\":4");
        var s = Screens(GameRun.Play(dir, "tap AddPremiumButton", "tap BtnEarn", "show", "tap ButtonOne", "show"));
        Assert.Contains("BodyLabel \"Success! 1 gold added.\"", s[0]);
        Assert.Contains("RewardIcon (Gold01)", s[0]);
        Assert.DoesNotContain("RewardPopup", s[1]);
        Assert.DoesNotContain("Doober", s[1]);
        Assert.Equal(5, (int)User(dir)["premium"]);
    }

    [Fact]
    public void CollectibleGridListsTheCollectiblesWithCounts()
    {
        // PlayArgs starts the Collectibles scene directly on an empty data directory, so all 12
        // collectibles show 0 of 1.
        var screen = GameRun.PlayArgs("--scene Collectibles", GameRun.NewDataDir(), "show");
        Assert.Equal(12, Regex.Matches(screen, "ColLabel \"0/1\"").Count);
        Assert.Contains("col_cap [button]\n  ColIcon (col_cap)", screen);
    }
}
