/*
 * UpgradeRun writes a returning player's save in which the tier 1 boat has chosen next upgrade
 * levels. It opens the upgrades screen through the specials menu and reads back the rewritten
 * save. UpgradeTests use it to check level labels, costs and boosts, buying with cash or gold,
 * running short of money, timed delivery with its speed-up, and the max-upgrade achievement.
 * Amounts are checked against both the screen text and the save's user, horse and upgradeManager
 * records.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

static class UpgradeRun
{
    // A returning player: the tier 1 boat with the given next upgrade levels, boats 2..10 unborn unless 'foal' replaces tier 2.
    public static string Dir(string user, int[] levels = null, string foal = null, string regions = "")
    {
        var dir = GameRun.NewDataDir();
        // Builds the seven categories' next levels. levels needs at least seven entries, and null
        // gives level 1 everywhere.
        var lv = "{" + string.Join(",", Enumerable.Range(1, 7).Select(c => "\"" + c + "\":" + (levels == null ? 1 : levels[c - 1]))) + "}";
        // Every boat shares the same levels. If foal is given, it replaces the whole JSON object
        // for the tier 2 boat.
        var boats = string.Join(",", Enumerable.Range(1, 10).Select(t => "\"" + t + "\":" + (t == 2 && foal != null ? foal
            : "{\"tier\":" + t + ",\"lifeStage\":\"" + (t == 1 ? "ADULT" : "UNBORN") + "\",\"upgradeLevelIndexes\":" + lv + ",\"stats\":{}}")));
        // user follows a comma, so it must hold at least one member and have no leading comma.
        // regions is appended after the horse record, so it must be empty or start with a comma.
        File.WriteAllText(Path.Combine(dir, "save.json"), "{\"user\":{\"isNewUser\":false,\"age\":21,\"ftuePhaseIndex\":1000," + user
            + "},\"horseManagerRecord\":{\"horses\":{" + boats + "},\"activeHorseTier\":1}" + regions + "}");
        return dir;
    }

    public static JObject Saved(string dir) { return JObject.Parse(File.ReadAllText(Path.Combine(dir, "save.json"))); }
    public static JToken Boat(string dir, int tier) { return Saved(dir)["horseManagerRecord"]["horses"][tier.ToString()]; }
    /// <summary>
    /// Reads attr1 to attr4 in order, for comparison as an array.
    /// </summary>
    public static float[] Attrs(JToken boat) { return Enumerable.Range(1, 4).Select(i => (float)boat["attr" + i]).ToArray(); }
    /// <summary>
    /// Every run reaches the upgrades screen first, where category 1 is already selected.
    /// </summary>
    public static string Play(string dir, params string[] commands) { return GameRun.Play(dir, new[] { "tap BtnSpecials", "tap UpgradesButton" }.Concat(commands).ToArray()); }
}

public class UpgradeTests
{
    [Fact]
    public void CategoryShowsLevelCostsBoostsAndCashBuyRaisesLevelAndSaves()
    {
        var dir = UpgradeRun.Dir("\"cash\":10000");
        // Category 3 at level 1 costs 1,500 cash. Buying it leaves 8,500 and adds the +2 and +1
        // boosts to attr2 and attr3.
        var screen = UpgradeRun.Play(dir, "tap Upgrade03", "show", "tap CashButton", "tap ButtonOne", "show");
        var parts = screen.Split("UpgradesScreen\n");
        Assert.Contains("title \"Sliding Seat\"\n  level \"Level 1\"\n  Boosts \"+2 Acceleration +1 Stamina\"\n  CashButton [button]\n    CashCost \"1,500\"\n  PremiumButton [button]\n    PremiumCost \"1\"", parts[1]);
        Assert.Contains("level \"Level 2\"\n  Boosts \"+3 Acceleration +1 Stamina\"", parts[2]);
        var boat = UpgradeRun.Boat(dir, 1);
        Assert.Equal(8500, (int)UpgradeRun.Saved(dir)["user"]["cash"]);
        Assert.Equal(new[] { 100f, 102f, 101f, 100f }, UpgradeRun.Attrs(boat));
        Assert.Equal(2, (int)boat["upgradeLevelIndexes"]["3"]);
    }

    [Fact]
    public void PremiumBuyRaisesLevelAndTakesGold()
    {
        var dir = UpgradeRun.Dir("\"premium\":10");
        // Category 7 costs 1 gold here, so premium goes from 10 to 9, and it raises all four
        // attributes by 1.
        var screen = UpgradeRun.Play(dir, "tap Upgrade07", "tap PremiumButton", "tap ButtonOne", "show");
        Assert.Contains("\"Blades upgrade complete!\"", screen);
        var boat = UpgradeRun.Boat(dir, 1);
        Assert.Equal(9, (int)UpgradeRun.Saved(dir)["user"]["premium"]);
        Assert.Equal(new[] { 101f, 101f, 101f, 101f }, UpgradeRun.Attrs(boat));
        Assert.Equal(2, (int)boat["upgradeLevelIndexes"]["7"]);
    }

    [Fact]
    public void TooLittleCashOrGoldOffersTheShop()
    {
        var dir = UpgradeRun.Dir("\"cash\":0,\"premium\":0");
        // Cash is tried first, then gold. ButtonOne on the gold popup goes to the shop, whose Buy
        // Gold screen is printed last, and the level stays at 1.
        var screen = UpgradeRun.Play(dir, "tap CashButton", "tap ButtonOne", "show", "tap CloseButton", "tap PremiumButton", "tap ButtonOne", "show", "tap ButtonOne", "show");
        var parts = screen.Split("TitleLabel");
        Assert.Contains("\"Need More Cash\"\n  BodyLabel \"You need more cash to buy this.\"\n  ButtonOne [button]\n    Label \"Go To Shop\"", parts[1]);
        Assert.Contains("\"Need More Gold\"\n  BodyLabel \"You need more gold to buy this.\"", parts[2]);
        Assert.Contains("IAPScreen\n  ScreenTitle \"Buy Gold\"", screen);
        Assert.Equal(1, (int)UpgradeRun.Boat(dir, 1)["upgradeLevelIndexes"]["1"]);
    }

    [Fact]
    public void PurchaseAndWaitStartsTheDeliveryTimerBoatIsBusyThenDelivers()
    {
        // Categories 1 and 2 both start at next level 3.
        var dir = UpgradeRun.Dir("\"cash\":10000", new[] { 3, 3, 1, 1, 1, 1, 1 });
        // ButtonTwo buys with a delivery wait, and buying category 2 during that wait is refused
        // as busy. The 300-second wait matches the 5-minute delivery.
        var screen = UpgradeRun.Play(dir, "tap CashButton", "show", "tap ButtonTwo", "show", "tap Upgrade02", "tap CashButton", "show", "tap ButtonOne", "tap Upgrade01", "wait 300", "show");
        var parts = screen.Split("UpgradesScreen\n");
        Assert.Contains("\"This upgrade takes 5 minutes to deliver. Deliver it now for 4 gold?\"", parts[1]);
        Assert.Contains("SpeedupStatus \"Remaining\"\n  WaitLength \"4:5", parts[2]);
        Assert.Contains("SpeedupCost \"4\"", parts[2]);
        Assert.Contains("\"Boat Is Busy\"\n  BodyLabel \"Your boat already has an upgrade on the way.\"", parts[3]);
        Assert.Contains("SpeedupStatus \"Delivered!\"", parts[4]);
        Assert.DoesNotContain("SpeedupButton", parts[4]);
        Assert.Contains("\"Your Rigging upgrade has been delivered!\"", parts[4]);
        Assert.Contains("\"message\":\"Your Rigging upgrade has arrived!\"", File.ReadAllText(Path.Combine(dir, "device.log")));
        var save = UpgradeRun.Saved(dir);
        // Only the delivered upgrade was paid for: 10,000 - 2,550 = 7,450. The refused purchase
        // cost nothing, and the delivery queue is left empty.
        Assert.Equal(7450, (int)save["user"]["cash"]);
        Assert.Empty(save["upgradeManager"]["inProgressUpgrades2"]);
        Assert.Equal(4, (int)save["horseManagerRecord"]["horses"]["1"]["upgradeLevelIndexes"]["1"]);
        // Category 2 stays at 3 because the busy purchase was refused.
        Assert.Equal(3, (int)save["horseManagerRecord"]["horses"]["1"]["upgradeLevelIndexes"]["2"]);
        Assert.Equal(new[] { 113f, 104f, 100f, 102f }, UpgradeRun.Attrs(save["horseManagerRecord"]["horses"]["1"]));
    }

    [Fact]
    public void DeliverNowAndSpeedUpCostGoldByTheTimeLeft()
    {
        // Category 1 is delivered at once for 4 gold. Category 2, at level 7, is then bought with
        // a wait and sped up after 60 seconds.
        var dir = UpgradeRun.Dir("\"cash\":20000,\"premium\":40", new[] { 3, 7, 1, 1, 1, 1, 1 });
        var screen = UpgradeRun.Play(dir, "tap CashButton", "tap ButtonOne", "tap ButtonOne", "tap Upgrade02", "tap CashButton", "tap ButtonTwo", "wait 60", "show",
            "tap SpeedupButton", "tap ButtonOne", "show");
        Assert.Contains("WaitLength \"88:5", screen);
        Assert.Contains("SpeedupCost \"30\"", screen);
        Assert.Contains("\"Foot Stretchers upgrade delivered!\"", screen);
        var save = UpgradeRun.Saved(dir);
        // Cash falls by 2,550 for the first upgrade and 7,250 for the second. Gold falls by 4 for
        // delivering at once and by 30 for the speed-up, shown with about 88 minutes left.
        Assert.Equal(20000 - 2550 - 7250, (int)save["user"]["cash"]);
        Assert.Equal(40 - 4 - 30, (int)save["user"]["premium"]);
        Assert.Empty(save["upgradeManager"]["inProgressUpgrades2"]);
        Assert.Equal(4, (int)save["horseManagerRecord"]["horses"]["1"]["upgradeLevelIndexes"]["1"]);
        Assert.Equal(8, (int)save["horseManagerRecord"]["horses"]["1"]["upgradeLevelIndexes"]["2"]);
    }

    [Fact]
    public void TopLevelShowsMaxLevelAndMaxOutNeedsEveryCategory()
    {
        // Every category starts at next level 10, with 100 gold.
        var dir = UpgradeRun.Dir("\"premium\":100", Enumerable.Repeat(10, 7).ToArray());
        // Each category needs four commands: select it, choose gold, then ButtonOne twice.
        var buyAll = Enumerable.Range(1, 7).SelectMany(c => new[] { "tap Upgrade0" + c, "tap PremiumButton", "tap ButtonOne", "tap ButtonOne" });
        // Category 1 is selected on entry, so it is bought without tapping Upgrade01. Afterwards
        // it reads Max Level, and no cash button remains.
        var screen = UpgradeRun.Play(dir, new[] { "tap PremiumButton", "tap ButtonOne", "tap ButtonOne", "show" });
        Assert.Contains("level \"Max Level\"", screen);
        Assert.DoesNotContain("CashButton", screen.Split("UpgradesScreen\n").Last());
        // One maxed category does not grant the achievement.
        Assert.DoesNotContain("ach_maxupgrade", File.ReadAllText(Path.Combine(dir, "save.json")));
        // Skipping the first four commands buys only categories 2 to 7.
        UpgradeRun.Play(dir, buyAll.Skip(4).ToArray());
        var save = UpgradeRun.Saved(dir);
        Assert.Contains("ach_maxupgrade", save["achievementRecord"]["completed"].Select(x => (string)x));
        // Seven top levels cost 6 gold each, leaving 100 - 42 = 58.
        Assert.Equal(100 - 7 * 6, (int)save["user"]["premium"]);
    }
}
