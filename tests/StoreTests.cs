/*
 * Tests the store lists, purchase outcomes, targeted and timed offers, offer walls and the gold
 * price of waiting. Plain runs launch the game as usual, and billing declines. Hooked sets
 * DOTNET_STARTUP_HOOKS to this test assembly, so the .NET runtime calls StartupHook.Initialize in
 * the game process before its main code. There, STORE_HOOK decides whether billing pays and
 * whether verification passes. Results are read from the printed screens and from the user object
 * in the save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

// Loaded into the player by DOTNET_STARTUP_HOOKS (test runs only): STORE_HOOK=paid makes billing pay and
// verification pass; paid-unverified makes billing pay only.
static class StartupHook
{
    public static void Initialize()
    {
        // paid-unverified also starts with "paid", so it turns payment on but leaves verification
        // off. An unset or other value turns both off.
        var mode = Environment.GetEnvironmentVariable("STORE_HOOK");
        UnityEngine.Purchasing.UnityPurchasing.TestOnlyPaid = mode != null && mode.StartsWith("paid");
        com.adjust.sdk.purchase.AdjustPurchase.TestVerifyAll = mode == "paid";
    }
}

public class StoreTests
{
    /// <summary>
    /// user is appended after cash with no separator, so it must be empty or start with a comma.
    /// </summary>
    static string Player(string user = "")
    {
        var dir = GameRun.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "save.json"), "{\"user\":{\"age\":21,\"isNewUser\":false,\"ftuePhaseIndex\":4,\"premium\":10,\"cash\":0" + user + "}}");
        return dir;
    }

    static JObject User(string dir) { return GameRun.User(dir); }

    static string Hooked(string mode, string dir, params string[] commands)
    {
        // The hook is found through this test assembly's own file path.
        var env = new Dictionary<string, string> { ["DOTNET_STARTUP_HOOKS"] = typeof(StoreTests).Assembly.Location, ["STORE_HOOK"] = mode };
        return GameRun.PlayWith(env, dir, commands);
    }

    [Fact]
    public void StoreListsCategoryAndAnswersUnpaid()
    {
        var dir = Player();
        // Without the hook the payment is declined. Confirming the stack purchase shows the
        // failure, and neither balance moves.
        var screen = GameRun.Play(dir, "tap AddCashButton", "show", "tap BtnOtherCurrency", "tap crewrace.gold.stack", "show", "tap ButtonOne", "show");
        Assert.Contains("ScreenTitle \"Buy Cash\"\n  crewrace.cash.pouch [button]\n    TitleLabel \"Pouch of Cash\"\n    Icon (Cash01)\n    AmountLabel \"60,000 Cash\"\n    PriceLabel \"0.99\"", screen);
        Assert.Contains("ScreenTitle \"Buy Gold\"\n  crewrace.gold.handful", screen);
        Assert.Contains("BodyLabel \"Buy Stack of Gold?\"", screen);
        Assert.Contains("BodyLabel \"Purchase failed: Payment method declined.\"", screen);
        Assert.Equal(10, (int)User(dir)["premium"]);
        Assert.Equal(0, (int)User(dir)["cash"]);
    }

    [Fact]
    public void PaidPurchaseIsCreditedOnce()
    {
        var dir = Player();
        // A paid and verified stack raises premium from 10 to 120 and records 499 in
        // totalIAPSpend. The 3-second wait lets the purchase finish before the screen is read.
        var screen = Hooked("paid", dir, "tap BtnNews", "tap crewrace.gold.stack", "tap ButtonOne", "wait 3", "show");
        Assert.Contains("Purchase successful!", screen);
        Assert.Equal(120, (int)User(dir)["premium"]);
        Assert.Equal(499, (int)User(dir)["totalIAPSpend"]);
    }

    [Fact]
    public void UnverifiedPaymentIsNotCredited()
    {
        var dir = Player();
        // Billing pays but verification fails, so premium stays at 10.
        var screen = Hooked("paid-unverified", dir, "tap AddPremiumButton", "tap crewrace.gold.stack", "tap ButtonOne", "show");
        Assert.Contains("BodyLabel \"Purchase failed: Purchase could not be verified.\"", screen);
        Assert.Equal(10, (int)User(dir)["premium"]);
    }

    [Fact]
    public void TargetedEnergyOfferCountsDownAndAsksBeforeClosing()
    {
        // The fill time is now, in UTC with a trailing Z, and energy is 0. Tapping Play then
        // brings up the energy offer.
        var now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + "Z";
        var dir = Player(",\"energy\":0,\"firstTimeEnergyGrant\":true,\"lastEnergyFill\":\"" + now + "\"");
        var screen = GameRun.Play(dir, "tap BtnPlay", "show", "wait 60", "show", "tap BtnNo", "wait 1", "show");
        // Only the minutes digit of the countdown is pinned, because seconds tick during the run.
        Assert.Contains("TargetedOfferScreen\n  ItemTitleLabel \"Energy Bundle\"\n  ItemSubtitleLabel \"A full energy refill plus gold.\"\n  RewardHorseshoesLabel \"20\"\n  Label \"FULL ENERGY\"\n  CountdownLabel \"Expires in 5", screen);
        Assert.Contains("PriceLabel \"1.99\"", screen);
        Assert.Contains("Label \"Are you sure? This offer will be gone.\"", screen);
        // The print after the last HUD must not contain the offer, which shows it closed after
        // BtnNo and the one-second wait.
        Assert.DoesNotContain("TargetedOfferScreen", screen.Substring(screen.LastIndexOf("HUD")));
    }

    [Fact]
    public void UpgradeWaitCostingMoreGoldThanHeldShowsTheTargetedOffer()
    {
        // Category 1 is at next level 3, and the player holds only 2 gold. Choosing
        // purchase-and-wait shows a timer and then the Handful of Gold offer.
        var dir = UpgradeRun.Dir("\"cash\":100000,\"premium\":2", new[] { 3, 1, 1, 1, 1, 1, 1 });
        var screen = UpgradeRun.Play(dir, "tap CashButton", "tap ButtonTwo", "show");
        Assert.Contains("WaitLength \"4:5", screen);
        Assert.Contains("TargetedOfferScreen\n  ItemTitleLabel \"Handful of Gold\"\n  ItemSubtitleLabel \"A handful of gold.\"\n  RewardHorseshoesLabel \"20\"\n  RewardCashLabel \"0\"\n  CountdownLabel \"Expires in 5", screen);
        Assert.Contains("PurchaseButton [button]\n    PriceLabel \"0.99\"\n  CloseButton", screen);
        // The offer that was shown is recorded in the save as tier 1.
        Assert.Equal(1, (int)User(dir)["latestTargetedOfferTier"]);
    }

    [Fact]
    public void LiveRaceDealOpensItsBundleAndItsHudButtonCountsDown()
    {
        var dir = Player();
        Func<int, string> at = h => DateTime.UtcNow.AddHours(h).ToString("yyyy-MM-dd HH:mm:ss") + "Z";
        // The cached remote config's fixed start and end times are moved to one hour ago and two
        // hours ahead. The deal is therefore live, and its button reads 1h 59m.
        ShellTests.CacheRemoteConfig(dir, j => j.Replace("2020-01-01 00:00:00Z", at(-1)).Replace("2020-01-03 00:00:00Z", at(2)));
        var screen = GameRun.Play(dir, "show", "tap BtnClose", "tap RaceOfferButton", "show");
        Assert.Contains("RaceOfferButton [button]\n    RaceOfferNameLabel \"SPRING REGATTA SALE!\"\n    RaceOfferTimeLabel \"1h 59m\"", screen);
        Assert.Contains("ScreenTitle \"Specials\"\n  TapjoyButton(Clone) [button]\n    Label \"FREE OFFERS\"\n  crewrace.bundle.limited [button]\n    TitleLabel \"Limited Bundle\"\n    Icon (GoldAndCash01)\n    AmountLabel \"150 Gold + 300,000 Cash\"", screen);
        // The last HUD print must be followed by the Specials store that the button opened.
        Assert.Contains("IAPScreen\n  ScreenTitle \"Specials\"", screen.Substring(screen.LastIndexOf("\nHUD\n")));
    }

    [Fact]
    public void FirstTimeOfferButtonRunsItsTimerAndOpensTheStarterBundle()
    {
        // With elapsedGameTime at 1000 the timer shows 13 minutes and some seconds; at 1900 the
        // button is gone.
        var screen = GameRun.Play(Player(",\"elapsedGameTime\":1000"), "show", "tap FirstTimeOfferButton", "show");
        Assert.Contains("FirstTimeOfferButton [button]\n    FirstTimeOfferTimeLabel \"13m 1", screen);
        Assert.Contains("ScreenTitle \"Specials\"", screen);
        Assert.Contains("crewrace.bundle.starter [button]\n    TitleLabel \"Starter Bundle\"", screen);
        var late = GameRun.Play(Player(",\"elapsedGameTime\":1900"), "show");
        Assert.DoesNotContain("FirstTimeOfferButton", late);
    }

    [Fact]
    public void OfferWallTilesShowTheCashAndPremiumWalls()
    {
        var dir = Player();
        // Each currency's store has an offer wall tile, and tapping each must log its wall.
        GameRun.Play(dir, "tap AddCashButton", "tap TapjoyButton(Clone)", "tap BtnOtherCurrency", "tap TapjoyButton(Clone)");
        var log = File.ReadAllText(Path.Combine(dir, "stderr.log"));
        Assert.Contains("[Tapjoy] showing BuyCash", log);
        Assert.Contains("[Tapjoy] showing BuyPremium", log);
    }

    [Theory]
    [InlineData(15, 12)]
    [InlineData(120, 33)]
    [InlineData(2000, 90)]
    public void PremiumCostOfWaitingGrowsWithTimeAndIsCapped(int minutes, int premium)
    {
        // The rows expect 12 gold for 15 minutes, 33 for 120 minutes and 90 for 2000 minutes.
        Assert.Equal(premium, TTIAPManager.GetPremiumCostFromTimeSpan(TimeSpan.FromMinutes(minutes)));
    }
}
