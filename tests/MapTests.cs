/*
 * Tests the map, energy, mission requirements and region progression in two ways. Some tests run
 * the player program through GameRun against a save.json and playerprefs.json written by Player,
 * then read the screens, the rewritten save and stderr.log. Others drive RegionDataManager and
 * related components in process from the tilde-separated Table. RegionDataManager keeps its state
 * in a static Instance, so Load clears it before each Initialize. The "InProcess" collection keeps
 * these tests from running in parallel with other classes in that collection.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

// The map, missions and progression played through the player, then the rules they rest on.
[Collection("InProcess")]
public class MapTests
{
    /// <summary>
    /// Region 1 has two exhibition races, five majors, three warmups and one championship; region 2
    /// has only a championship. Columns s, a, st and f hold the four attribute requirements, energy
    /// holds the energy cost, and length holds sprint or full.
    /// </summary>
    const string Table =
        "region~type~idx~objective~reward~energy~s~a~st~f~length\n" +
        "1~Exhibition Race~1~E1~2000~1~90~90~90~90~sprint\n1~Exhibition Race~2~E2~2500~1~102~90~90~90~full\n" +
        "1~Major Event~1~M1~7500~2~110~0~0~0~full\n1~Major Event~2~M2~8000~2~0~0~0~0~full\n" +
        "1~Major Event~3~M3~8500~2~0~0~0~0~full\n1~Major Event~4~M4~9000~2~0~0~0~0~full\n1~Major Event~5~M5~9500~2~0~0~0~0~full\n" +
        "1~Warmup Race~1~W1~100~1~0~0~0~0~sprint\n1~Warmup Race~2~W2~100~1~0~0~0~0~sprint\n1~Warmup Race~3~W3~100~1~0~0~0~0~sprint\n" +
        "1~Championship~1~C1~25000~3~0~0~0~0~full\n2~Championship~1~C1~50000~3~0~0~0~0~full\n1~Online Race~1~X~1~1~0~0~0~0~full\n";

    // A returning player at the main menu (tutorial skipped) with extra save fields and prefs.
    static string Player(string user = "", string regions = null, string prefs = "")
    {
        var dir = GameRun.NewDataDir();
        // The user and regions fragments are pasted in raw, so user must begin with a comma. For
        // example, regions "\"1\":{\"curIdxAmateur\":2}" yields
        // {"user":{...},"regionDataManagerRecord":{"regions":{"1":{"curIdxAmateur":2}}}}.
        File.WriteAllText(Path.Combine(dir, "save.json"), "{\"user\":{\"age\":21,\"isNewUser\":false,\"ftuePhaseIndex\":1000" + user + "}" +
            (regions == null ? "" : ",\"regionDataManagerRecord\":{\"regions\":{" + regions + "}}") + "}");
        // prefs is appended after debug.skipFtue, so it must also begin with a comma.
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"), "{\"debug.skipFtue\":1" + prefs + "}");
        return dir;
    }

    /// <summary>
    /// Sets energy to 0 and marks the first-time grant as used, so the tests that use it see the
    /// out-of-energy path.
    /// </summary>
    const string NoFreeRefill = ",\"energy\":0,\"firstTimeEnergyGrant\":true,\"isFirstTimeEnergyBundleAvailable\":false";

    static JObject Save(string dir) { return JObject.Parse(File.ReadAllText(Path.Combine(dir, "save.json"))); }
    static string Log(string dir) { return File.ReadAllText(Path.Combine(dir, "stderr.log")); }
    /// <summary>
    /// Returns a UTC timestamp secs seconds in the past with a Z suffix. For example, Ago(580) is 9
    /// minutes 40 seconds ago.
    /// </summary>
    static string Ago(double secs) { return DateTime.UtcNow.AddSeconds(-secs).ToString("yyyy-MM-dd HH:mm:ss") + "Z"; }

    static string[] Screens(string output)
    {
        // The program's first output line is used as the marker that opens every screen dump.
        var first = output.Split('\n')[0] + "\n";
        // Split removes the marker, so it is added back to each piece. The empty piece before the
        // first marker is dropped, which makes s[0] the first show.
        return output.Split(first).Where(s => s.Length > 0).Select(s => first + s).ToArray();
    }

    static RegionDataManager Load(string table = Table)
    {
        // Clearing the static Instance first makes Initialize build a fresh manager, so progress
        // completed by an earlier test does not carry over.
        RegionDataManager.Instance = null;
        RegionDataManager.Initialize(table);
        return RegionDataManager.Instance;
    }

    [Fact]
    public void MapListsTheTierAndPagesToALockedTier()
    {
        // The two shows give s[0] as tier 1 and s[1] as tier 2, which is reached with the right
        // arrow.
        var s = Screens(GameRun.Play(Player(), "tap BtnPlay", "show", "tap RightPagingArrow", "show"));
        Assert.Contains("MapScreenScroll", s[0]);
        Assert.Contains("PageLabel \"TIER 1/10 - USA\"", s[0]);
        Assert.Contains("CountLabel \"1/10\"", s[0]);
        Assert.Contains("EventRewardAmountLabel \"Reward:  2,000\"", s[0]);
        Assert.Contains("icon (MapCityTrophy)", s[0]);
        Assert.Contains("PageLabel \"TIER 2/10 - UNITED KINGDOM\"", s[1]);
        Assert.Contains("HorseNameLabel \"Tier Locked\"", s[1]);
        Assert.Contains("EventRewardAmountLabel \"???\"", s[1]);
        Assert.Contains("EventLockPanel [button]", s[1]);
    }

    [Fact]
    public void PlayDeductsEnergyAndLoadsTheRace()
    {
        var dir = Player();
        var screen = GameRun.Play(dir, "tap BtnPlay", "tap PlayButton", "wait 2", "show");
        Assert.DoesNotContain("MapScreenScroll", screen);
        // The saved energy is one less than the 10 shown as the HUD cap, because the first
        // exhibition race cost one point.
        Assert.Equal(9, (int)Save(dir)["user"]["energy"]);
        Assert.Contains("Race:start:tier_1_exhibitionrace_1", Log(dir));
        Assert.DoesNotContain("Scene 'Gameplay' couldn't be loaded", Log(dir));
    }

    [Fact]
    public void NoEnergyOffersARefillThatAnswersUnpaid()
    {
        var dir = Player(NoFreeRefill);
        var s = Screens(GameRun.Play(dir, "tap BtnPlay", "tap PlayButton", "show", "tap ButtonOne", "show"));
        Assert.Contains("Not Enough Energy", s[0]);
        Assert.Contains("Label \"Refill Now\"", s[0]);
        Assert.Contains("Refill failed: ", s[1]);
        Assert.Equal(0, (int)Save(dir)["user"]["energy"]);
    }

    [Fact]
    public void HardRequirementBlocksAndSoftOneLetsThePlayerRaceAnyway()
    {
        // curIdxAmateur 2 puts the player on region 1's second exhibition race. Cities0 first
        // meets a blocking requirement with target 110, and ButtonTwo dismisses it.
        // CircuitRaceButton then gets only the Not Prepared warning, and its ButtonOne starts the
        // race.
        var dir = Player(regions: "\"1\":{\"curIdxAmateur\":2}");
        var s = Screens(GameRun.Play(dir, "tap BtnPlay", "tap Cities0", "tap PlayButton", "show", "tap ButtonTwo",
            "tap CircuitRaceButton", "tap PlayButton", "show", "tap ButtonOne", "show"));
        Assert.Contains("Not Ready", s[0]);
        Assert.Contains("TargetLabel \"110\"", s[0]);
        Assert.Contains("Not Prepared", s[1]);
        Assert.Contains("Label \"Race Anyway\"", s[1]);
        Assert.DoesNotContain("MapScreenScroll", s[2]);
        Assert.Contains("Race:start:tier_1_exhibitionrace_2", Log(dir));
    }

    [Fact]
    public void WonMajorsUnlockTheChampionshipAndTheNextTierAndAreSaved()
    {
        // With debug.skipGameplay set, each MajorEventButton and PlayButton pair is expected to
        // count as a won major, so no race has to be played.
        var dir = Player(prefs: ",\"debug.useOldMap\":1,\"debug.skipGameplay\":1");
        // Builds BtnPlay followed by five repeats of the major-event tap pair.
        var taps = new[] { "tap BtnPlay" }.Concat(Enumerable.Repeat(new[] { "tap MajorEventButton", "tap PlayButton" }, 5).SelectMany(x => x));
        var s = Screens(GameRun.Play(dir, taps.Concat(new[] { "show", "tap ButtonOne", "show" }).ToArray()));
        Assert.Contains("Championship Series", s[0]);
        Assert.Contains("Tier Complete!", s[0]);
        Assert.Contains("PageLabel \"TIER 2/10 - UNITED KINGDOM\"", s[1]);
        var r = Save(dir)["regionDataManagerRecord"];
        // After five wins, curIdxMajor is 6, one past the fifth major.
        Assert.Equal(6, (int)r["regions"]["1"]["curIdxMajor"]);
        Assert.False((bool)r["regions"]["2"]["isLocked"]);

        // Rewrites the prefs without skipGameplay, then reopens the map and pages back to tier 1
        // to check what was saved.
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"), "{\"debug.skipFtue\":1,\"debug.useOldMap\":1}");
        var back = GameRun.Play(dir, "tap BtnPlay", "tap LeftPagingArrow", "show");
        Assert.Contains("CountLabel \"Complete\"", back);
        Assert.Contains("CountLabel \"1/3\"", back);
        Assert.Contains("USA\nCHAMPIONSHIP", back);
    }

    [Fact]
    public void EnergyRechargesOnTheHud()
    {
        // The last fill was 580 s ago. With the default 10-minute interval (see the 10 replaced
        // below), the 20 s wait passes 600 s, so the HUD goes from 0/10 to 1/10.
        var s = Screens(GameRun.Play(Player(NoFreeRefill + ",\"lastEnergyFill\":\"" + Ago(580) + "\""), "show", "wait 20", "show"));
        Assert.Contains("StaminaLabel \"0/10\"", s[0]);
        Assert.Contains("StaminaLabel \"1/10\"", s[1]);
    }

    [Fact]
    public void OldMapOpensAndStartsARace()
    {
        var dir = Player(prefs: ",\"debug.useOldMap\":1");
        var screen = GameRun.Play(dir, "tap BtnPlay", "tap RightPagingArrow", "show", "tap LeftPagingArrow", "show", "tap PlayButton");
        Assert.Contains("MapScreen\n", screen);
        Assert.Contains("EventDescriptionLabel \"Locked\"", screen);
        Assert.Contains("EventHeaderLabel \"CIRCUIT RACE\"", screen);
        Assert.Contains("CountLabel \"1/5\"", screen);
        Assert.Equal(9, (int)Save(dir)["user"]["energy"]);
        Assert.Contains("Race:start:tier_1_exhibitionrace_1", Log(dir));
    }

    [Fact]
    public void EnergyTimerAddsOnePerIntervalAndKeepsTheRemainder()
    {
        // 25 minutes is two full 10-minute intervals, which gives 2 energy. The 5 minutes left
        // over are kept, so lastEnergyFill moves to about 5 minutes ago, and the range allows for
        // the run's own time.
        var dir = Player(NoFreeRefill + ",\"lastEnergyFill\":\"" + Ago(25 * 60) + "\"");
        var screen = GameRun.Play(dir, "show");
        Assert.Contains("StaminaLabel \"2/10\"", screen);
        var left = DateTime.UtcNow - DateTime.Parse((string)Save(dir)["user"]["lastEnergyFill"]).ToUniversalTime();
        Assert.InRange(left.TotalMinutes, 4.5, 6);

        // A 20-minute interval counts down from the last fill and keeps it.
        var slow = Player(NoFreeRefill + ",\"lastEnergyFill\":\"" + Ago(5 * 60) + "\"");
        // Raises the cached remote-config interval from 10 to 20 minutes.
        ShellTests.CacheRemoteConfig(slow, j => j.Replace("\"minBetweenEnergyRecharge\": 10", "\"minBetweenEnergyRecharge\": 20"));
        // With a 20-minute interval, a fill 5 minutes ago and a 5 s wait, just under 15 minutes
        // remain, which is shown as 14m.
        Assert.Contains("TimeUntilRecharge \"More energy in 14m", GameRun.Play(slow, "tap BtnPlay", "wait 5", "show"));
    }

    [Fact]
    public void LevelsFollowTheXpTable()
    {
        // Helpers is a component, so it has to be added to a GameObject before GetLevelFromXP can
        // be called. Negative XP is expected to give level 0.
        var helpers = new UnityEngine.GameObject("Levels").AddComponent<Helpers>();
        Assert.Equal(0, helpers.GetLevelFromXP(-5));
        Assert.Equal(3, helpers.GetLevelFromXP(125));
        Assert.Equal(9, helpers.GetLevelFromXP(5000));
    }

    [Fact]
    public void AMapWithNoCurrentWarmupRaceStillTakesTaps()
    {
        // exhibition races done and a saved warmup index past the region's warmups: the map opens on no mission
        const string regions = "\"1\":{\"curIdxAmateur\":11,\"curIdxTraining\":4}";
        // The same save is opened in both the scrolling map and the old map, so each map's tap
        // path is checked.
        var scroll = GameRun.Play(Player(regions: regions), "tap BtnPlay", "tap Cities0", "show");
        var old = GameRun.Play(Player(regions: regions, prefs: ",\"debug.useOldMap\":1"), "tap BtnPlay", "tap MajorEventButton", "show");
        Assert.Contains("EventHeaderLabel \"PREMIER REGATTA\"", scroll);
        Assert.Contains("EventHeaderLabel \"PREMIER REGATTA\"", old);
    }

    [Fact]
    public void PageDotsDragToTheLastTiers()
    {
        var dots = new UnityEngine.GameObject("PageDots").AddComponent<PageDotComponent>();
        dots.PageDots = Enumerable.Range(0, 10).Select(i => new UnityEngine.GameObject("Dot" + i).AddComponent<UISprite>()).ToArray();
        dots.PageLabel = new UnityEngine.GameObject("PageLabel").AddComponent<UILabel>();
        // Ten dots stand for the ten tiers, and index 8 is the ninth.
        dots._curIndex = 8;
        dots.UpdateDotsFromDragging();
        Assert.Equal(8, dots._possibleIndex);
        Assert.Equal(18, dots.PageDots[7].width);
    }

    [Fact]
    public void ReqIconKeepsAStateSetBeforeItsFirstFrame()
    {
        var icon = new UnityEngine.GameObject("ReqIcon").AddComponent<ReqIconScript>();
        icon.recommended = new UnityEngine.GameObject("recommended");
        icon.required = new UnityEngine.GameObject("required");
        icon.SetRequired();
        // Start is non-public, so it is invoked by reflection after SetRequired. This checks that
        // the first frame does not reset a state set beforehand.
        typeof(ReqIconScript).GetMethod("Start", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(icon, null);
        Assert.True(icon.required.activeSelf);
        Assert.Equal("required", icon.status);
    }

    [Fact]
    public void MissionTableIsParsedByRegionTypeAndIndex()
    {
        var m = Load();
        // Region 1 of Table has two exhibition races and five majors, which gives 1/2 and 1/5 at
        // the start.
        Assert.Equal("1/2", m.GetFriendlyCountStringForMissionProgress("Exhibition Race", 1));
        Assert.Equal("1/5", m.GetFriendlyCountStringForMissionProgress("Major Event", 1));
        var e2 = m.GetDebugMission(1, 2, "Exhibition Race");
        // The reward is read as an unsigned integer, and column s becomes req_attr1.
        Assert.Equal(2500u, e2.reward);
        Assert.Equal(102f, e2.req_attr1);
        Assert.Equal(RaceType.RaceLength.FULL, e2.length);
        Assert.Equal(RaceType.RaceLength.SPRINT, m.GetCurAmateurMission(1).length);
        // E2 has a non-zero requirement (102) yet lockedreqs is false, while the championship has
        // all zeros and is locked. So lockedreqs does not follow from the requirement values
        // alone.
        Assert.False(e2.lockedreqs);
        var major = m.GetCurMajorMission(1);
        Assert.True(major.lockedreqs);
        Assert.Equal(RaceType.RaceLength.FULL, major.length);
        // Taken from the energy column of row M1.
        Assert.Equal(2, major.energycost);
        Assert.True(m.GetCurChampionshipMission(1).lockedreqs);
        Assert.Equal("W1", m.GetCurTrainingMission(1).objective);
        // Region 2 has no exhibition rows, so there is no current amateur mission.
        Assert.Null(m.GetCurAmateurMission(2));
    }

    [Fact]
    public void ProgressAdvancesCompletesAndWarmupsWrapAfterTheLast()
    {
        var m = Load();
        m.CompleteMission(m.GetCurAmateurMission(1));
        Assert.Equal("2/2", m.GetFriendlyCountStringForMissionProgress("Exhibition Race", 1));
        Assert.True(m.IsLastEvent("Exhibition Race", 1));
        m.CompleteMission(m.GetCurAmateurMission(1));
        Assert.True(m.IsEventTypeComplete("Exhibition Race", 1));
        Assert.Equal("COMPLETE", m.GetFriendlyCountStringForMissionProgress("Exhibition Race", 1));
        Assert.Null(m.GetCurAmateurMission(1));
        // Select is lazy, so the four warmups are completed only when ToArray runs the query on
        // the next line. The fourth one wraps back to W1 because region 1 has three warmups.
        var played = Enumerable.Range(0, 4).Select(i => { var w = m.GetCurTrainingMission(1); m.CompleteMission(w); return w.objective; });
        Assert.Equal(new[] { "W1", "W2", "W3", "W1" }, played.ToArray());
    }

    [Fact]
    public void FourMajorsUnlockTheChampionshipAndAllFiveTheNextTier()
    {
        var m = Load();
        Assert.Equal("LOCKED", m.GetFriendlyCountStringForMissionProgress("Championship", 1));
        // Winning four of the five majors is enough for the championship. The 1/1 below counts
        // region 1's single championship row.
        for (int i = 0; i < 4; i++) m.CompleteMission(m.GetCurMajorMission(1));
        Assert.True(m.IsChampionshipUnlockedInRegion(1));
        Assert.Equal("1/1", m.GetFriendlyCountStringForMissionProgress("Championship", 1));
        Assert.False(m.IsRegionDefeated(1));
        // CheckForRegionUnlock is static and works on the manager in Instance. Region 2 stays
        // locked until the fifth major is won.
        Helpers.CheckForRegionUnlock();
        Assert.True(m.GetIsRegionLocked(2));
        m.CompleteMission(m.GetCurMajorMission(1));
        Assert.True(m.IsRegionDefeated(1));
        Helpers.CheckForRegionUnlock();
        Assert.False(m.GetIsRegionLocked(2));
        Assert.Equal(2, m.GetMaxRegionUnlocked());
        Assert.Equal("LOCKED", m.GetFriendlyCountStringForMissionProgress("Championship", 2));
        // Regions 3 and 11 have no rows in Table and report as locked.
        Assert.True(m.GetIsRegionLocked(3));
        Assert.True(m.GetIsRegionLocked(11));
    }
}
