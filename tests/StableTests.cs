/*
 * Checks the boat stable, appearance, builder, selection, barn and share screens end to end
 * through GameRun, then checks the horse rules directly on the game's classes inside this process.
 * The end-to-end tests seed a save with Returning or start from an empty directory, drive taps and
 * typing, and assert on the printed screen tree and the rewritten save.json. The in-process tests
 * share one set of catalogues that Catalogue builds once under a lock, and they reassign the
 * TextAssetManager singleton on every call. The InProcess collection stops xUnit from running
 * these tests in parallel with other tests in the same collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[Collection("InProcess")]
public class StableTests
{
    // A returning player's save: ten boats (tier 1 adult, the others unborn), user fields and per-tier extras.
    static string Returning(string user, Func<int, string> boat = null)
    {
        var dir = GameRun.NewDataDir();
        // Every boat starts with all seven upgrade categories at level 1 and empty stats. boat(t)
        // is spliced in after stats inside that boat's object, so it must start with a comma. A
        // repeated key such as stats or lifeStage then relies on the later value being read, which
        // the stats assertions below confirm.
        var boats = string.Join(",", Enumerable.Range(1, 10).Select(t => "\"" + t + "\":{\"tier\":" + t + ",\"lifeStage\":\"" + (t == 1 ? "ADULT" : "UNBORN")
            + "\",\"upgradeLevelIndexes\":{\"1\":1,\"2\":1,\"3\":1,\"4\":1,\"5\":1,\"6\":1,\"7\":1},\"stats\":{}" + (boat == null ? "" : boat(t)) + "}"));
        // user is appended straight after ftuePhaseIndex, so it must be empty or start with a
        // comma. Tier 1 is the active boat.
        File.WriteAllText(Path.Combine(dir, "save.json"), "{\"user\":{\"isNewUser\":false,\"age\":21,\"ftuePhaseIndex\":5" + user
            + "},\"horseManagerRecord\":{\"horses\":{" + boats + "},\"activeHorseTier\":1}}");
        return dir;
    }

    static JObject Saved(string dir) { return JObject.Parse(File.ReadAllText(Path.Combine(dir, "save.json"))); }

    /// <summary>
    /// From a fresh install, entering as a guest and continuing reaches the appearance screen.
    /// </summary>
    static readonly string[] ToAppearance = { "tap BtnGuest", "tap ContinueButton" };

    [Fact]
    public void AppearanceSwatchAndNamesAreSavedThenShareOpens()
    {
        var dir = GameRun.NewDataDir();
        // The flames swatch is chosen first, and the print after going to trim and back must still
        // mark it selected. Red is picked afterwards, so red is the colour that gets saved.
        var screen = GameRun.Play(dir, ToAppearance.Concat(new[] { "tap HullButton", "tap hull_flames", "tap TrimButton", "tap HullButton", "show", "tap hull_red", "tap NameAndInfoButton",
            "type BoatName Red Arrow", "type CrewName Pat Lane", "type PlayerName Rower1", "tap ContinueButton", "show" }).ToArray());
        Assert.Contains("hull_white [button]", screen);
        Assert.Contains("hull_flames [button]\n    Swatch (Shell_Flames)\n    SelectedIndicator (selected)", screen);
        Assert.Contains("DetailsPaneTierLabel \"Tier 1 STANDARD\"", screen);
        Assert.Contains("HorseColorLabel \"Boat Paint\"", screen);
        Assert.Contains("ShareScreen\n  HorseLabel \"Red Arrow\"\n  JockeyLabel \"Pat Lane\"", screen);
        var save = Saved(dir);
        var boat = save["horseManagerRecord"]["horses"]["1"];
        Assert.Equal("Rower1", (string)save["user"]["nickName"]);
        Assert.Equal("Red Arrow", (string)boat["name"]);
        Assert.Equal("Pat Lane", (string)boat["jockeyname"]);
        // The expected value goes through TTUtils.ColorToRGBAString, so the test compares the
        // channels 200, 30 and 40 out of 255 without assuming a text format.
        Assert.Equal(TTUtils.ColorToRGBAString(new Color(200 / 255f, 30 / 255f, 40 / 255f)), (string)boat["shellcolor"]);
    }

    [Fact]
    public void EmptyNamesGetTheirPopupAndAreNotSaved()
    {
        var dir = GameRun.NewDataDir();
        // A type command with no text leaves the field empty. Each empty name blocks Continue with
        // its own popup, and ButtonOne closes it before the next attempt.
        var screen = GameRun.Play(dir, ToAppearance.Concat(new[] { "type PlayerName", "tap ContinueButton", "show", "tap ButtonOne",
            "type PlayerName Rower1", "type BoatName", "tap ContinueButton", "show" }).ToArray());
        Assert.Contains("Please enter a nickname.", screen);
        Assert.Contains("Please enter a boat name.", screen);
        Assert.DoesNotContain("ShareScreen", screen);
        // If save.json was never written, an empty string is checked, and the assertion passes.
        Assert.DoesNotContain("\"name\": \"\"", File.Exists(Path.Combine(dir, "save.json")) ? File.ReadAllText(Path.Combine(dir, "save.json")) : "");
    }

    [Fact]
    public void StableShowsTiersStatsLockAndButtons()
    {
        // Tier 1 has 3 starts, one first, one third and earnings of 1500. It has no seconds field,
        // which must read as 0.
        var dir = Returning("", t => t == 1 ? ",\"name\":\"Red Arrow\",\"stats\":{\"starts\":3,\"firsts\":1,\"thirds\":1,\"totalEarnings\":1500,\"fastestFull\":95.5}" : "");
        var screen = GameRun.Play(dir, "tap BtnSpecials", "show", "tap RightButton", "show", "tap BreedingButton", "show", "tap ButtonOne",
            "tap LeftButton", "tap AppearanceButton", "show");
        // Splitting on the stable header gives: parts[1] for tier 1, parts[2] for tier 2 after
        // RightButton, parts[3] for the breeding attempt with its popup, and a last part that
        // holds the appearance screen.
        var parts = screen.Split("MyStableScreen\n");
        Assert.Contains("CurHorseLabel \"Red Arrow\"", parts[1]);
        // 1500 must print with a thousands separator, and 95.5 with two decimals.
        Assert.Contains("\"Total Earnings: $1,500\"", parts[1]);
        Assert.Contains("\"Finishes: 1 (1st), 0 (2nd), 1 (3rd)\"", parts[1]);
        Assert.Contains("\"Fastest Full Course: 95.50s\"", parts[1]);
        Assert.Contains("\"Build a Boat - Tier 2\"", parts[1]);
        Assert.DoesNotContain("LockPanel", parts[1]);
        Assert.Contains("CurTierLabel \"Tier 2\"", parts[2]);
        Assert.Contains("LockPanel (locked)", parts[2]);
        Assert.Contains("You need a completed tier 2 scull.", parts[3]);
        Assert.Contains("HorseAppearanceScreen", parts.Last());
        Assert.Contains("DetailsPaneTitle \"Red Arrow\"", parts.Last());
    }

    [Fact]
    public void ShipBuilderNeedsTheCashThenBuildsTheFoal()
    {
        // A cash balance of 50000 is short of the 80,000 boat. The save ends at 10000, so the boat
        // finally built cost 40,000.
        var dir = Returning(",\"cash\":50000");
        var screen = GameRun.Play(dir, "tap BtnSpecials", "tap BreedingButton", "show", "tap ButtonThree", "wait 4", "show",
            "tap ConfirmButton", "tap ButtonOne", "show", "tap CloseButton", "tap BackButton", "tap ButtonOne", "tap ConfirmButton", "tap ButtonOne", "show");
        Assert.Contains("Subtitle \"Choose a Boat - TIER 2\"", screen);
        Assert.Contains("ButtonOne [button]\n    TitleLabel \"Standard\"", screen);
        Assert.Contains("TitleLabel \"Premium\"", screen);
        Assert.Contains("Attr1Label \"230\"", screen);
        Assert.Contains("CashCostLabel \"80,000\"", screen);
        Assert.Contains("You need more cash to build this boat.", screen);
        Assert.Contains("FoalHomeScreen", screen);
        var save = Saved(dir);
        var foal = save["horseManagerRecord"]["horses"]["2"];
        Assert.Equal(10000, (int)save["user"]["cash"]);
        Assert.Equal("FOAL", (string)foal["lifeStage"]);
        Assert.Equal(200f, (float)foal["attr1"]);
        // The tier 2 foal grows up 48 hours after its birth, which is 2 × 24. The tier 4 test
        // below expects 96.
        Assert.Equal(48 * 3600, TTDateTime.Parse((string)foal["adultDate"]).UnixTime - TTDateTime.Parse((string)foal["bornDate"]).UnixTime);
        // A new launch reloads the save and shows the tier 2 boat as in training under its
        // generated name.
        Assert.Contains("CurHorseLabel \"" + foal["name"] + " (In Training)\"", GameRun.Play(dir, "tap BtnSpecials", "tap RightButton", "show"));
    }

    [Fact]
    public void HorseSelectScreenShowsEachTiersBoatAndStats()
    {
        var dir = Returning("", t => t == 1 ? ",\"name\":\"Red Arrow\",\"attr1\":150,\"stats\":{\"starts\":4,\"firsts\":2,\"totalEarnings\":1200}"
            : t == 2 ? ",\"name\":\"Gull Wing\",\"lifeStage\":\"ADULT\",\"attr1\":220,\"stats\":{\"starts\":2}" : "");
        // --screen opens HorseSelectScreen directly. Splitting on its header gives the list first
        // and the detail for Horse1 after the tap.
        var screen = GameRun.PlayArgs("--screen HorseSelectScreen", dir, "show", "tap Horse1", "show");
        var parts = screen.Split("HorseSelectScreen\n");
        Assert.Contains("Horse1 [button]\n    HorseNameLabel \"Red Arrow\"\n    HorseTierLabel \"TIER 1\"", parts[1]);
        Assert.Contains("HorseNameLabel \"Gull Wing\"\n    HorseTierLabel \"TIER 2\"", parts[1]);
        // Unborn tier 3 has no name, so it shows TBD.
        Assert.Contains("Horse3 [button]\n    HorseNameLabel \"TBD\"", parts[1]);
        Assert.Contains("StartsLabel \"Starts: 2\"", parts[1]);
        Assert.Contains("StartsLabel \"Starts: 4\"", parts[2]);
        Assert.Contains("FirstsLabel \"1st: 2\"", parts[2]);
        Assert.Contains("35,950\"", parts[2]);
    }

    [Fact]
    public void BarnStallsShowAdultBoatsSignsAndThePumpkinHat()
    {
        // Tiers 1 and 3 are named adults, and tier 2 is a named foal whose name must not reach the
        // barn; the rest stay unborn.
        Func<int, string> boats = t => t == 1 ? ",\"name\":\"Red Arrow\"" : t == 3 ? ",\"name\":\"Gull Wing\",\"lifeStage\":\"ADULT\"" : t == 2 ? ",\"name\":\"Blue Heron\",\"lifeStage\":\"FOAL\"" : "";
        // Each owned part ends with a tilde. The hat is drawn only when equipped, as the second
        // run without these fields shows.
        var screen = GameRun.Play(Returning(",\"ownedJockeyParts\":\"pumpkin~\",\"equippedJockeyParts\":\"pumpkin\"", boats), "show");
        Assert.Contains("TextMeshes0 \"RED ARROW / TIER 1\"", screen);
        Assert.Contains("TextMeshes1 \"TIER 2\"", screen);
        Assert.Contains("TextMeshes2 \"GULL WING / TIER 3\"", screen);
        Assert.Contains("BoatNameLeft \"GULL WING\"", screen);
        Assert.DoesNotContain("BLUE HERON\"", screen);
        Assert.Contains("TheHead \"PUMPKIN HAT\"", screen);
        Assert.DoesNotContain("PUMPKIN HAT", GameRun.Play(Returning("", boats), "show"));
    }

    [Fact]
    public void ShareTakesAScreenshotAndHandsItToTheDeviceShare()
    {
        var dir = Returning("", t => t == 1 ? ",\"name\":\"Red Arrow\",\"jockeyname\":\"Pat Lane\"" : "");
        var screen = GameRun.PlayArgs("--screen ShareScreen", dir, "show", "tap ShareButton", "show");
        Assert.Contains("HorseLabel \"Red Arrow\"\n  JockeyLabel \"Pat Lane\"\n  ShareButton [button]", screen);
        // device.log holds one JSON object per line, and Single fails unless there is exactly one
        // share event.
        var share = File.ReadAllLines(Path.Combine(dir, "device.log")).Select(JObject.Parse).Single(e => (string)e["event"] == "share");
        Assert.Equal("image/png", (string)share["type"]);
        Assert.Equal("I am rowing for the title in Crew Race!", (string)share["android.intent.extra.TEXT"]);
        // The stream extra is a file URI, and its local path must point to a file that exists.
        Assert.True(File.Exists(new Uri((string)share["android.intent.extra.STREAM"]).LocalPath));
    }

    [Fact]
    public void LookingAtTheTopTierBoatMovesTheCameraToItsStall()
    {
        // The region singleton is created only when it is absent, because another test in the
        // process may already have set it.
        if (RegionDataManager.Instance == null) RegionDataManager.Instance = new RegionDataManager();
        // Stall index equals tier, so top + 1 stalls are made, covering indexes 0 to top.
        int top = RegionDataManager.Instance.MAX_REGIONS;
        var barnObject = new GameObject("LookBarn");
        barnObject.SetActive(false);
        var barn = barnObject.AddComponent<BarnHelpers>();
        barn.CameraMain = new GameObject("LookCamera");
        barn.FrontEndHorses = Enumerable.Range(0, top + 1).Select(i => new GameObject("Stall" + i)).ToArray();
        // Stalls sit 10 units apart on x, so the top stall is at 10 * top.
        for (int i = 0; i <= top; i++) barn.FrontEndHorses[i].transform.position = new Vector3(10 * i, 0, 0);
        barn.LookAtHorseOfTier(top);
        // Killing with complete set to true jumps the camera tween to its end, so the final
        // position can be read at once.
        DG.Tweening.DOTween.Kill(barn.CameraMain.transform, true);
        // The camera must end 5 units past the stall on x and 2 units up. For top = 4, that is
        // (45, 2, 0).
        Assert.Equal(new Vector3(10 * top + 5, 2, 0), barn.CameraMain.transform.position);
    }

    // ---- the horse rules, on the game's classes and data

    static readonly object gate = new object();
    /// <summary>
    /// Built on the first call and reused by every in-process rule test.
    /// </summary>
    static TextAssetManager assets;
    static HorseTypeManager types;

    /// <summary>
    /// Loads a text asset by name from the Data resources folder.
    /// </summary>
    static TextAsset Data(string name) { return (TextAsset)Resources.Load("Data/" + name, typeof(TextAsset)); }

    // The catalogues the horse rules read; other tests may put in their own text assets, so ours are put back each time.
    static HorseTypeManager Catalogue()
    {
        lock (gate)
        {
            // The first call loads the boat names, dynamic data and upgrade tables, then builds
            // the type catalogue. Start is non-public, so reflection calls it to read HORSE_DATA.
            if (assets == null)
            {
                assets = new GameObject("StableAssets").AddComponent<TextAssetManager>();
                assets.BOAT_NAMES = Data("boatnames");
                assets.BASE_DYNAMIC_DATA = Data("dynamic");
                TextAssetManager.Instance = assets;
                UpgradeManager.Initialize(Data("upgrades").text);
                types = new GameObject("StableTypes").AddComponent<HorseTypeManager>();
                types.HORSE_DATA = Data("horsetypes");
                typeof(HorseTypeManager).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(types, null);
            }
            // Reassigned on every call, because other tests may have installed their own asset
            // manager.
            TextAssetManager.Instance = assets;
            return types;
        }
    }

    /// <summary>
    /// Recomputes a tier's total boost straight from upgrades.txt. Each row is split on '~', only
    /// rows whose first column is the tier are kept, and columns 7 to 10 are summed as the four
    /// attribute boosts. A matching row with fewer than 11 columns would throw.
    /// </summary>
    static float[] BoostSum(int tier)
    {
        var sum = new float[4];
        foreach (var c in File.ReadAllLines(Path.Combine(Resources.Root, "Data", "upgrades.txt")).Select(l => l.Split('~')).Where(c => c[0] == tier.ToString()))
            for (int i = 0; i < 4; i++) sum[i] += float.Parse(c[7 + i]);
        return sum;
    }

    [Fact]
    public void MaxAttributesComeFromTheTierUpgradesForAdultsAndFromFormForFoals()
    {
        Catalogue();
        // For an adult tier 3 boat, each max is its minimum plus the sum of every tier 3 upgrade
        // boost for that attribute.
        var boat = new Horse(3) { minAttr1 = 300, minAttr2 = 310, minAttr3 = 320, minAttr4 = 330 };
        boat.ComputeMaxAttributeValues();
        var boost = BoostSum(3);
        Assert.Equal(new[] { 300 + boost[0], 310 + boost[1], 320 + boost[2], 330 + boost[3] }, new[] { boat.maxAttr1, boat.maxAttr2, boat.maxAttr3, boat.maxAttr4 });
        // As a foal, upgrades no longer count: each max is the minimum plus maxForm, so 300 + 25
        // gives 325.
        boat.lifeStage = Horse.LifeStage.FOAL;
        boat.maxForm = 25;
        boat.ComputeMaxAttributeValues();
        Assert.Equal(new[] { 325f, 335f, 345f, 355f }, new[] { boat.maxAttr1, boat.maxAttr2, boat.maxAttr3, boat.maxAttr4 });
    }

    [Fact]
    public void BoughtUpgradeLevelsRaiseAnAdultsAttributesToTheirMinimum()
    {
        Catalogue();
        var boat = new Horse(1);
        // A next level of 3 means the boat holds the upgrades at indexes 1 and 2 of category 1's
        // list. attr1 is therefore the base 100 plus those two boosts.
        boat.SetNextUpgradeLevel("1", 3);
        boat.EnsureUpgradeBasedMinimumAttributes();
        var levels = UpgradeManager.Instance.GetTierUpgrades(1)["1"];
        Assert.Equal(100 + levels[1].boost_attr1 + levels[2].boost_attr1, boat.attr1);
        Assert.Equal(100 + levels[1].boost_attr2 + levels[2].boost_attr2, boat.attr2);
        // A foal gets no upgrade-based minimum and keeps 100.
        var foal = new Horse(1) { lifeStage = Horse.LifeStage.FOAL };
        foal.SetNextUpgradeLevel("1", 3);
        foal.EnsureUpgradeBasedMinimumAttributes();
        Assert.Equal(100f, foal.attr1);
    }

    [Fact]
    public void BredBoatsCostTheirCatalogueEntryAndGrowUpIn24HoursATier()
    {
        var cat = Catalogue();
        var hybrid = cat.GetHorseFromKey("4Hybrid");
        Assert.Equal(160000, hybrid.cost);
        Assert.Equal("cash", hybrid.costcurrency);
        Assert.Equal("premium", cat.GetHorseFromKey("4Premium").costcurrency);
        var parent = new Horse(3) { jockeyname = "Pat Lane" };
        // The catalogue entry's tier is set before breeding. The foal's growth time must come out
        // at 96 hours, which is 4 × 24.
        hybrid.tier = 4;
        var foal = cat.GetNewBredHorse(hybrid, parent);
        Assert.Equal(Horse.LifeStage.FOAL, foal.lifeStage);
        Assert.Equal("Pat Lane", foal.jockeyname);
        Assert.Equal(460f, foal.attr1);
        // One second of slack on either side allows for a clock tick between the two dates being
        // read.
        Assert.InRange(foal.adultDate.UnixTime - foal.bornDate.UnixTime, 96 * 3600 - 1, 96 * 3600 + 1);
    }

    [Fact]
    public void NamesComeFromTheBoatAndCrewLists()
    {
        var types = Catalogue();
        var boats = File.ReadAllLines(Path.Combine(Resources.Root, "Data", "boatnames.txt"));
        var crews = File.ReadAllLines(Path.Combine(Resources.Root, "Data", "_jockeynames.txt"));
        var boat = new Horse(1);
        Assert.Contains(boat.GenerateHorseName(), boats);
        Assert.Contains(boat.GenerateJockeyName(), crews);
        // Asking for as many unique names as the list has lines must return every line once, so
        // the two sorted sequences match.
        var unique = types.GetUniqueHorseNames(boats.Length);
        Assert.Equal(boats.OrderBy(n => n), unique.OrderBy(n => n));
    }

    [Fact]
    public void ABoatsRecordReadsBackIntoTheSameBoat()
    {
        Catalogue();
        var boat = new Horse(4) { name = "Gull Wing", lifeStage = Horse.LifeStage.FOAL, attr1 = 420, minAttr1 = 410, shellcolor = Color.blue, oartexture = "Oars_Tip",
            bornDate = TTDateTime.Now, adultDate = TTDateTime.Now.AddHours(96) };
        boat.SetNextUpgradeLevel("5", 4);
        boat.UpdateFinishStat(2);
        boat.AddToWinningsStat(700);
        // The record is serialised, read into a fresh tier 1 boat and serialised again. Equal JSON
        // shows that tier, life stage, upgrade levels and stats all survive the round trip.
        var json = JsonConvert.SerializeObject(boat.GenerateRecord());
        var back = new Horse(1).InitializeFromRecord(JsonConvert.DeserializeObject<HorseRecord>(json));
        Assert.Equal(json, JsonConvert.SerializeObject(back.GenerateRecord()));
        Assert.Equal(Horse.LifeStage.FOAL, back.lifeStage);
        Assert.Equal(4, back.GetNextUpgradeLevel("5"));
        Assert.Equal(1, back.stats.seconds);
        var older = JsonConvert.DeserializeObject<HorseRecord>(json);
        older.upgradeLevelIndexes.Remove("5");
        // A record with no entry for category 5 reads back with a next level of 1.
        Assert.Equal(1, new Horse(1).InitializeFromRecord(older).GetNextUpgradeLevel("5"));
    }

    [Fact]
    public void CataloguesEndingInANewlineLoadAndBadNumbersKeepTheDefault()
    {
        var cat = Catalogue();
        var data = cat.HORSE_DATA;
        // A copy of the catalogue with a trailing newline is parsed by rerunning Start, and then
        // the field is restored. The shared catalogue stays parsed from that copy for later tests,
        // so its entries must be unchanged.
        cat.HORSE_DATA = new TextAsset(data.text + "\n");
        typeof(HorseTypeManager).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cat, null);
        cat.HORSE_DATA = data;
        Assert.Equal(160000, cat.GetHorseFromKey("4Hybrid").cost);
        // The upgrade parser must produce the same tier 3 list with or without the extra newline.
        Assert.Equal(UpgradeManager.Instance.GetUpgradesList(3), new UpgradeManager(Data("upgrades").text + "\n").GetUpgradesList(3));
        // Empty or non-numeric text returns the given default.
        Assert.Equal(7, TTUtils.IntFromString("", 7));
        Assert.Equal(12, TTUtils.IntFromString("12", 7));
        Assert.Equal(2.5f, TTUtils.FloatFromString("x", 2.5f));
    }

    [Fact]
    public void UnlockingThePumpkinHeadKeepsTheOwnedParts()
    {
        // The previous user singleton is kept and put back afterwards, so other tests keep seeing
        // it rather than this component.
        var was = UserDataManager.Instance;
        var users = new GameObject("PumpkinUser").AddComponent<UserDataManager>();
        users.userData.ownedJockeyParts = "visor~";
        users.UnlockPumpkinHead();
        UserDataManager.Instance = was;
        // The pumpkin is appended after the existing part with its own tilde, and it becomes the
        // equipped head.
        Assert.Equal("visor~pumpkin~", users.userData.ownedJockeyParts);
        Assert.Equal("pumpkin", users.userData.equippedJockeyParts);
    }
}
