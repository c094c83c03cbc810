/*
 * Each test builds a foal through the stable's ship builder, or writes a foal straight into the
 * save with Foal, then drives training, speed-ups and graduation through GameRun. Foal lays the
 * foal's JSON out with attributes, minimums of 200 and dates relative to now, and passes it to
 * UpgradeRun.Dir. Assertions split the printed output on a screen name, so parts[1] is the first
 * show of that screen, and then read horse 2 from the save with UpgradeRun.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class FoalTests
{
    // From the main menu through the stable's ship builder: a tier 2 standard foal (200 in each attribute, max 215) for 40,000.
    static readonly string[] Build = { "tap BtnSpecials", "tap BreedingButton", "tap ButtonOne", "tap ConfirmButton", "tap ButtonOne" };

    /// <summary>
    /// bornHours and adultHours are offsets from now. For example, -49 and -1 mean born 49 hours
    /// ago and adult an hour ago. Each attrN takes attrs[N-1], and every minAttr is 200.
    /// </summary>
    internal static string Foal(float[] attrs, double bornHours, double adultHours, string regions = "")
    {
        Func<double, string> at = h => DateTime.UtcNow.AddHours(h).ToString("yyyy-MM-dd HH:mm:ss'Z'");
        var foal = "{\"tier\":2,\"lifeStage\":\"FOAL\",\"breed\":\"standard\",\"maxForm\":15," + string.Join(",", Enumerable.Range(1, 4).Select(i =>
            "\"attr" + i + "\":" + attrs[i - 1] + ",\"minAttr" + i + "\":200")) + ",\"bornDate\":\"" + at(bornHours) + "\",\"adultDate\":\"" + at(adultHours)
            + "\",\"upgradeLevelIndexes\":{\"1\":1,\"2\":1,\"3\":1,\"4\":1,\"5\":1,\"6\":1,\"7\":1},\"stats\":{}}";
        // The fixed premium of 10 goes in as the user fragment, and regions is appended to the
        // save as given.
        return UpgradeRun.Dir("\"premium\":10", null, foal, regions);
    }

    /// <summary>
    /// Every command list starts with Build, so each test begins by buying and opening the new
    /// foal.
    /// </summary>
    static string Play(string dir, params string[] commands) { return GameRun.Play(dir, Build.Concat(commands).ToArray()); }

    [Fact]
    public void TrainingStartsWaitsThenClaimSharesPointsRoundRobin()
    {
        // The 40,000 cash pays for the foal that Build buys.
        var dir = UpgradeRun.Dir("\"cash\":40000,\"premium\":10");
        var screen = Play(dir, "tap TrainingButtons0", "show", "tap StartTrainingButton", "tap TrainingButtons3", "show", "wait 300", "tap TrainingButtons0", "show");
        var parts = screen.Split("FoalHomeScreen\n");
        Assert.Contains("PoppitTitle \"Easy Paddle\"\n  PoppitSubtitle \"Train your new crew to raise its stats.\"\n  PoppitAttributeLabel \"Earns about 4 points\"\n  TrainingButtonTimeLabel \"5m 0s\"\n  StartTrainingButton [button]", parts[1]);
        Assert.Contains("PoppitTitle \"Easy Paddle\"\n  PoppitSubtitle \"Training is in progress.\"", parts[2]);
        Assert.Contains("AttribName \"Speed\"\n  AttribValue", parts[3]);
        Assert.Contains("\"message\":\"Easy Paddle is complete!\"", File.ReadAllText(Path.Combine(dir, "device.log")));
        var save = UpgradeRun.Saved(dir);
        var foal = save["horseManagerRecord"]["horses"]["2"];
        var gain = UpgradeRun.Attrs(foal).Select(a => (int)a - 200).ToArray();
        // The session promises about 4 points, so 3 to 5 are accepted.
        Assert.InRange(gain.Sum(), 3, 5);
        // Round robin means each attribute gets sum / 4, and the first sum % 4 attributes get one
        // more; a sum of 5 gives 2, 1, 1, 1 and a sum of 3 gives 1, 1, 1, 0.
        Assert.Equal(Enumerable.Range(0, 4).Select(i => gain.Sum() / 4 + (i < gain.Sum() % 4 ? 1 : 0)), gain);
        Assert.Equal("FOAL", (string)foal["lifeStage"]);
        Assert.Equal(1, (int)foal["totalTrainingSessions"]);
        Assert.Empty(save["trainingManager"]["inProgressTraining"]);
        // Training and claiming cost no premium, so the 10 is unchanged.
        Assert.Equal(10, (int)save["user"]["premium"]);
    }

    [Fact]
    public void SpeedUpCostsGoldWatchAdShortensAdulthoodAndInstantFinishMaxes()
    {
        var dir = UpgradeRun.Dir("\"cash\":40000,\"premium\":200");
        var screen = Play(dir, "tap TrainingButtons1", "tap StartTrainingButton", "tap TrainingButtons1", "show", "tap SpeedUpButton", "tap ButtonOne",
            "tap TrainingButtons1", "tap Backing", "tap AdSpeedupButton", "wait 2", "show", "tap ButtonOne", "tap TrainingButtons7", "show", "tap SpeedUpButton", "tap ButtonOne", "show");
        var parts = screen.Split("FoalHomeScreen\n");
        // The first training session has just started, so adulthood is just under two days off,
        // and speeding it up costs 12.
        Assert.Contains("\"Ready to race in 1d 23h", parts[1]);
        Assert.Contains("SpeedUpButtonCostLabel \"12\"", parts[1]);
        Assert.Contains("\"Ready to race in 1d 22h", parts[2]);
        Assert.Contains("\"Training time cut by one hour!\"", parts[2]);
        Assert.Contains("PoppitTitle \"Instant Launch\"", parts[3]);
        Assert.Contains("SpeedUpButtonCostLabel \"90\"", parts[3]);
        Assert.Contains("FinalizeButton [button]", parts[4]);
        Assert.DoesNotContain("TrainingButtons", parts[4]);
        var save = UpgradeRun.Saved(dir);
        var foal = save["horseManagerRecord"]["horses"]["2"];
        // 200 minus 12 for the speed-up and 90 for Instant Launch leaves 98.
        Assert.Equal(200 - 12 - 90, (int)save["user"]["premium"]);
        Assert.Equal(new[] { 215f, 215f, 215f, 215f }, UpgradeRun.Attrs(foal));
        // The ad's hour comes off the adult date, leaving 47 hours between birth and adulthood.
        Assert.Equal(TimeSpan.FromHours(47), DateTime.Parse((string)foal["adultDate"]) - DateTime.Parse((string)foal["bornDate"]));
    }

    [Fact]
    public void FinalizeCountsUpGraduatesUnlocksTheNextRegionAndReturnsToTheMenu()
    {
        // The save gives region 1 a curIdxMajor of 99. With that record, graduation here unlocks
        // region 2, while the later test without it sees region 2 stay locked.
        var dir = UpgradeRun.Dir("\"cash\":40000,\"premium\":100", null, null, ",\"regionDataManagerRecord\":{\"regions\":{\"1\":{\"curIdxMajor\":99}}}");
        var screen = Play(dir, "tap TrainingButtons7", "tap SpeedUpButton", "tap ButtonOne", "tap FinalizeButton", "show", "wait 6", "show", "tap ContinueButton", "show", "tap ButtonOne", "show");
        var parts = screen.Split("FoalReadyToRaceScreen\n");
        Assert.Contains("HorseTypeLabel \"Tier 2 STANDARD\"", parts[1]);
        // Just after Finalize, the Finish value still reads "??"; after the 6-second wait, every
        // stat shows 215.
        Assert.Contains("FinishRow \"Finish\"\n    Finish \"??\"", parts[1]);
        Assert.Contains("SpeedRow \"Speed\"\n    TopSpeed \"215\"\n  AccelRow \"Acceleration\"\n    Accel \"215\"\n  StaminaRow \"Stamina\"\n    Stamina \"215\"\n  FinishRow \"Finish\"\n    Finish \"215\"\n  ContinueButton [button]", parts[2]);
        Assert.Contains("\"Your boat has finished training and is ready to race!\"", parts[3]);
        Assert.Contains("MainMenuScreen", parts[3].Split("BodyLabel").Last());
        var save = UpgradeRun.Saved(dir);
        var boat = save["horseManagerRecord"]["horses"]["2"];
        Assert.Equal("ADULT", (string)boat["lifeStage"]);
        Assert.Equal(215f, (float)boat["minAttr1"]);
        // The new boat's shell color is region 2's color, in the RGBA string form the save uses.
        Assert.Equal(TTUtils.ColorToRGBAString(UIUtils.GetColorForRegion(2)), (string)boat["shellcolor"]);
        Assert.False((bool)save["regionDataManagerRecord"]["regions"]["2"]["isLocked"]);
    }

    [Fact]
    public void AdulthoodTimeUpOffersFinalizeAndGraduationKeepsTheNextRegionLockedUntilTheRegionIsDefeated()
    {
        // Born 49 hours ago and adult an hour ago, the foal is past its adult date, so its home
        // screen offers Finalize.
        var dir = Foal(new[] { 203f, 202f, 201f, 200f }, -49, -1);
        var screen = GameRun.Play(dir, "tap TrainingButton", "show", "tap FinalizeButton", "wait 6", "tap ContinueButton", "tap ButtonOne");
        Assert.Contains("FoalHomeScreen\n  FinalizeButton [button]", screen);
        var save = UpgradeRun.Saved(dir);
        var boat = save["horseManagerRecord"]["horses"]["2"];
        Assert.Equal("ADULT", (string)boat["lifeStage"]);
        // Graduation keeps the attributes as they are and raises minAttr1 to the current 203.
        Assert.Equal(new[] { 203f, 202f, 201f, 200f }, UpgradeRun.Attrs(boat));
        Assert.Equal(203f, (float)boat["minAttr1"]);
        Assert.True((bool)save["regionDataManagerRecord"]["regions"]["2"]["isLocked"]);
    }

    [Fact]
    public void ClaimedPointsSkipMaxedAttributesAndStopAtTheMax()
    {
        // Three attributes are already at the 215 maximum and Finish is at 213. The session's
        // points can therefore only go to Finish and stop at 215, which shows as +2.
        var dir = Foal(new[] { 215f, 215f, 215f, 213f }, 0, 48);
        var screen = GameRun.Play(dir, "tap TrainingButton", "tap TrainingButtons0", "tap StartTrainingButton", "tap TrainingButtons0", "tap SpeedUpButton", "tap ButtonOne",
            "tap TrainingButtons0", "show");
        Assert.Contains("AttribName \"Finish\"\n  AttribValue \"215\"\n  AttribGain \"(+2)\"", screen);
        Assert.Contains("FinalizeButton [button]", screen);
        Assert.Equal(new[] { 215f, 215f, 215f, 215f }, UpgradeRun.Attrs(UpgradeRun.Boat(dir, 2)));
    }
}
