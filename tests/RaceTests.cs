/*
 * Tests races from start to finish, then race rules on the game's classes. FirstRace is an xUnit
 * class fixture: it plays the tutorial race once in its own folder, and every RaceTests fact reads
 * that one Screen and save. The other facts start races from the debug race screen through
 * PlayArgs. Places, UserPlace and Num pull values from the last results dump. RaceRuleTests call
 * components in process and invoke their non-public Unity callbacks by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The first race (the tutorial's, started from its popup, its first tap made twice) run once and shared by the facts that read it.
public class FirstRace
{
    public readonly string Dir = GameRun.NewDataDir(), Screen;
    public FirstRace()
    {
        // Poll(40) adds forty wait-and-show pairs, so the race is captured many times while it
        // runs.
        Screen = GameRun.Play(Dir, new[] { "tap BtnGuest", "tap ContinueButton", "tap ContinueButton", "tap ExitButton", "tap ButtonOne", "show",
            "tap StartRaceButton", "settle 0.2", "tap BoostButton", "settle 2", "tap BoostButton", "show", "tap BoostButton", "wait 2", "show", "settle 1" }
            .Concat(RaceTests.Poll(40)).Concat(new[] { "settle 2", "wait 5", "show", "tap ContinueButton", "show" }).ToArray());
    }
}

public class RaceTests : IClassFixture<FirstRace>
{
    readonly FirstRace first;
    public RaceTests(FirstRace first) { this.first = first; }

    /// <summary>
    /// Returns 2 × seconds commands. For example, Poll(2) gives wait 0, show, wait 0, show.
    /// </summary>
    public static string[] Poll(int seconds) { return Enumerable.Repeat(new[] { "wait 0", "show" }, seconds).SelectMany(x => x).ToArray(); }

    // A race set up on the debug race screen: tier 1 race 1 of the type reached by 'arrows' taps, the user's attributes as given.
    static string DebugRace(string dir, int arrows, int attr, params string[] then)
    {
        // Types the tier and race, loads the default tier, and sets attr1 to attr4 to attr. For
        // example, DebugRace(dir, 1, 80, ...) sets all four attributes to 80 and taps Arrow once
        // before StartRace.
        var start = new[] { "type tier 1", "type race 1", "tap LoadDefaultTier" }.Concat(Enumerable.Range(1, 4).Select(i => "type attr" + i + " " + attr))
            .Concat(Enumerable.Repeat("tap Arrow", arrows)).Concat(new[] { "tap StartRace", "show" });
        return GameRun.PlayArgs(Debug, dir, start.Concat(then).ToArray());
    }
    const string Debug = "--screen DebugRaceSelectScreen";

    static int[] Places(string screen)
    {
        // LastIndexOf limits the search to the final results dump. If no RaceFinishFull appears,
        // Substring throws.
        var results = screen.Substring(screen.LastIndexOf("RaceFinishFull"));
        // Takes the first six single-digit place labels.
        return Regex.Matches(results, "PlaceLabel \"(\\d)\"").Select(m => int.Parse(m.Groups[1].Value)).Take(6).ToArray();
    }
    static int UserPlace(string screen)
    {
        var results = screen.Substring(screen.LastIndexOf("RaceFinishFull"));
        // Takes the last place label before CrownOne, expecting it to be the player's own row.
        return int.Parse(Regex.Matches(results.Substring(0, results.IndexOf("CrownOne")), "PlaceLabel \"(\\d)\"").Last().Groups[1].Value);
    }
    /// <summary>
    /// Uses the last match and drops the commas, so Total "5,750" becomes 5750.
    /// </summary>
    static int Num(string screen, string label) { return int.Parse(Regex.Matches(screen, label + " \"([\\d,]+)\"").Last().Groups[1].Value.Replace(",", "")); }

    [Fact]
    public void FirstRaceRunsFromIntroToWinAndBackToTheMap()
    {
        var s = first.Screen;
        Assert.Matches("RaceTitleText \"Beginner Sprint\"", s);
        Assert.Matches("StartPosText \"[1-6]\"", s);
        Assert.Contains("RaceRewardAmt \"Reward:  5,000\"", s);
        Assert.Contains("BoostButton [button]", s);
        Assert.Contains("ProgressLabel \"Good Start\"", s);
        Assert.Matches("TimeElapsed \"\\d\\d\\.\\d{3}\"", s);
        Assert.Matches("Lane6 \"\\d+%\"", s);
        Assert.Contains("ResultLabel \"You Won!\"", s);
        Assert.Equal(1, UserPlace(s));
        Assert.Contains("MapScreenScroll", s.Substring(s.LastIndexOf("RaceFinishFull")));
        var save = File.ReadAllText(Path.Combine(first.Dir, "save.json"));
        Assert.Contains("\"totalMissions\": 1", save);
        Assert.Contains("\"firsts\": 1", save);
        // The saved cash must equal the race's total.
        Assert.Contains("\"cash\": " + Num(s, "Total"), save);
    }

    [Fact]
    public void FlowGoesIntroCountdownRaceBriefResults()
    {
        var s = first.Screen;
        // Each screen name is matched as a whole line. A missing one gives -1, and the ascending
        // check requires their first appearances to follow this order.
        var order = new[] { "RaceIntroScreen", "CountdownScreen", "GameplayHud", "RaceFinishBrief", "RaceFinishFull", "MapScreenScroll" }.Select(n => s.IndexOf("\n" + n + "\n")).ToArray();
        Assert.DoesNotContain(-1, order);
        Assert.Equal(order.OrderBy(i => i), order);
    }

    [Fact]
    public void BonusesAddUpToTheTotal()
    {
        var s = first.Screen;
        Assert.Equal(5000, Num(s, "Winnings"));
        // The total must equal the sum of these five lines.
        Assert.Equal(Num(s, "Winnings") + Num(s, "StartLabel") + Num(s, "Fame") + Num(s, "Finish") + Num(s, "Odds"), Num(s, "Total"));
    }

    [Fact]
    public void ResultsRankSixBoatsWithRisingTimes()
    {
        var results = first.Screen.Substring(first.Screen.LastIndexOf("RaceFinishFull"));
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Places(first.Screen));
        // Invariant culture makes the "." parse as the decimal point whatever the locale. Equal
        // boats are allowed to share a time.
        var times = Regex.Matches(results, "InfoLabel \"(\\d\\d)\\.(\\d{3})\"").Take(6).Select(m => double.Parse(m.Groups[1].Value + "." + m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        Assert.Equal(times.OrderBy(t => t), times);
    }

    [Fact]
    public void TimedStartTapsGiveABetterStart()
    {
        // Copies the first race's save, so each start runs for a player who has finished the
        // tutorial. Returns the word before " Start", such as Okay or Good.
        string Start(params string[] taps)
        {
            var dir = GameRun.NewDataDir();
            File.Copy(Path.Combine(first.Dir, "save.json"), Path.Combine(dir, "save.json"));
            var s = GameRun.PlayArgs(Debug, dir, new[] { "type tier 1", "type race 1", "tap LoadDefaultTier", "tap Arrow", "tap StartRace", "tap StartRaceButton", "settle 0" }
                .Concat(taps).Concat(new[] { "wait 1.2", "show" }).ToArray());
            return Regex.Match(s, "ProgressLabel \"(\\w+) Start\"").Groups[1].Value;
        }
        Assert.Equal("Okay", Start("tap BoostButton", "wait 4.5"));
        // Four taps spaced 1.8, 1.25 and 1.25 seconds apart are expected to rate better than a
        // single tap followed by 4.5 seconds of waiting.
        Assert.Equal("Good", Start("tap BoostButton", "wait 1.8", "tap BoostButton", "wait 1.25", "tap BoostButton", "wait 1.25", "tap BoostButton"));
    }

    [Fact]
    public void WeakBoatLosesAndIsOfferedATryAgain()
    {
        // All four attributes are 80, so the race is expected to be lost.
        var s = DebugRace(GameRun.NewDataDir(), 1, 80, new[] { "tap StartRaceButton", "tap BoostButton", "tap BoostButton", "wait 12", "settle 1" }
            .Concat(Poll(25)).Concat(new[] { "settle 2", "wait 5", "tap ContinueButton", "show" }).ToArray());
        Assert.Contains("ResultLabel \"You Lost!\"", s);
        Assert.NotEqual(1, UserPlace(s));
        Assert.Equal(0, Num(s, "Winnings"));
        Assert.Contains("TitleLabel \"Try Again?\"", s.Substring(s.LastIndexOf("RaceFinishFull")));
        Assert.Contains("BodyLabel \"Watch a video to race again for free?\"", s);
    }

    [Fact]
    public void MajorWinWithWhipCameraAndPauseEndsOnTheMajorWinScreen()
    {
        var dir = GameRun.NewDataDir();
        // No Arrow taps leaves the default race type, and attr1 and attr2 are set to 600.
        var s = GameRun.PlayArgs(Debug, dir, new[] { "type tier 1", "type race 1", "tap LoadDefaultTier", "type attr1 600", "type attr2 600", "tap StartRace", "show",
            "tap TapToContinue", "tap BoostButton", "tap BoostButton", "wait 2", "settle 0.1", "tap WhipButton", "wait 1.5", "tap WhipButton", "show",
            "settle 2", "tap CameraButton", "tap PauseButton", "show", "wait 3", "show", "tap ButtonOne", "wait 25", "tap ContinueButton", "show", "tap ExitButton", "show" });
        Assert.Contains("RaceLabel \"River Cup\"", s);
        Assert.Matches("BoostStatusLabel \"((Very )?(Early|Late)|Good!|Perfect!)\"", s);
        Assert.Contains("TitleLabel \"Paused\"", s);
        var paused = Regex.Matches(s, "TimeElapsed \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();
        // The last two readings come from the shows before and after the 3 s wait while paused, so
        // equal values show the clock stopped.
        Assert.Equal(paused[paused.Length - 1], paused[paused.Length - 2]);
        Assert.Contains("RaceNameLabel \"RIVER CUP CHAMPION\"", s);
        Assert.Contains("MapScreenScroll", s.Substring(s.LastIndexOf("MajorWinScreen")));
    }

    [Fact]
    public void ExitRaceFromPauseGoesToTheMap()
    {
        // ButtonTwo on the pause dialog leaves the race.
        var s = DebugRace(GameRun.NewDataDir(), 1, 300, "tap StartRaceButton", "tap BoostButton", "tap BoostButton", "wait 4", "show", "tap PauseButton", "tap ButtonTwo", "show");
        Assert.Contains("MapScreenScroll", s.Substring(s.LastIndexOf("GameplayHud")));
    }

    [Fact]
    public void TripleCrownIntroListsTheMajorsThenOpensTheMap()
    {
        var dir = GameRun.NewDataDir();
        var s = GameRun.PlayArgs("--screen TripleCrownIntroScreen", dir, "show", "wait 10", "show", "tap TapToContinueLabel", "show");
        Assert.Contains("TripleCrownIntroScreen", s);
        Assert.Contains("RaceLabel \"River Cup\"", s);
        Assert.Contains("RaceRewardLabel \"7,500\"", s);
        Assert.Contains("MapScreenScroll", s.Substring(s.LastIndexOf("TripleCrownIntroScreen")));
    }
}

// The race's rules on the game's classes.
[Collection("InProcess")]
public class RaceRuleTests
{
    [Fact]
    public void HackLaneHoldsEverySpotAndItsFourGaps()
    {
        var lane = new GameObject("HackLane");
        // Creates 436 children, p62 to p497, named with the prefix given below.
        for (int i = 62; i <= 497; i++) new GameObject("p" + i).transform.SetParent(lane.transform);
        var creator = lane.AddComponent<LaneDataCreator>();
        creator.prefix = "p";
        creator.isHackLane = true;
        creator.CreateLane();
        var spots = lane.GetComponent<LaneData>().LaneTransforms;
        Assert.Equal(283, spots.Count(t => t != null));
        Assert.Equal(4, spots.Count(t => t == null));
    }

    [Fact]
    public void RotationsSetFromAnglesLandOnThoseAngles()
    {
        var parent = new GameObject("Parent");
        parent.transform.localRotation = Quaternion.Euler(0, 30, 0);
        var boat = new GameObject("Locked");
        var lockY = boat.AddComponent<LockRotationToObject>();
        lockY.parentObj = parent.transform;
        lockY.lockY = true;
        typeof(LockRotationToObject).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lockY, null);
        Assert.Equal(150f, boat.transform.eulerAngles.y, 2);
        boat.transform.SetLocalRotationY(90f);
        Assert.Equal(90f, boat.transform.localEulerAngles.y, 2);
        Assert.Equal(Quaternion.Euler(0, 90, 0), boat.transform.localRotation);
    }

    [Fact]
    public void BoatsSharingTheGallopClipsAddTheirEventsOnce()
    {
        foreach (var listener in new[] { typeof(CPUHorseAnimListener), typeof(UserHorseAnimListener) })
        {
            var boat = new GameObject("Boat");
            var anim = boat.AddComponent<Animation>();
            anim.clips = new[] { "gallop:0.8", "gallop_whip:0.5" };
            // Start runs on two listener components on the same boat, and each clip must still end
            // up with a single event.
            for (int i = 0; i < 2; i++)
                listener.GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(boat.AddComponent(listener), null);
            Assert.Single(anim["gallop"].clip.events);
            Assert.Single(anim["gallop_whip"].clip.events);
        }
    }
}
