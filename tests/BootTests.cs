/*
 * Runs the game through GameRun on fresh data directories. The tests check the first screen, a
 * save surviving a restart, and that two new guests get different names.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class BootTests
{
    [Fact]
    public void FreshStartShowsHudAndIntro()
    {
        var screen = GameRun.Play(GameRun.NewDataDir(), "show");
        // The intro screen is expected on the line directly after HUD.
        Assert.Contains("HUD\nIntroScreen", screen);
        Assert.Contains("IntroScreen", screen);
        Assert.Contains("BtnGuest", screen);
    }

    [Fact]
    public void SaveIsReadBackAfterRestart()
    {
        var dir = GameRun.NewDataDir();
        // "tap 13" chooses age 13, which the save must then hold.
        GameRun.Play(dir, "tap BtnGuest", "tap 13", "tap ContinueButton");
        Assert.Contains("\"age\": 13", File.ReadAllText(Path.Combine(dir, "save.json")));
        var screen = GameRun.Play(dir, "show");
        Assert.DoesNotContain("IntroScreen", screen);
        Assert.Contains("HorseAppearanceScreen", screen);
        Assert.DoesNotContain("Exception", File.ReadAllText(Path.Combine(dir, "stderr.log")));
    }

    [Fact]
    public void NewGuestsGetNamesOfTheirOwn()
    {
        // GAME_RANDOM_SEED is set empty for these runs, since the two guest names are expected to
        // differ.
        var unseeded = new System.Collections.Generic.Dictionary<string, string> { ["GAME_RANDOM_SEED"] = "" };
        // The name is captured from NickNameLabel; it is empty when no label matches, which makes
        // StartsWith fail.
        string Guest() { return Regex.Match(GameRun.PlayWith(unseeded, GameRun.NewDataDir(), "tap BtnGuest", "tap 30", "tap ContinueButton", "tap NameAndInfoButton", "show"), "NickNameLabel \"(Guest\\d+)\"").Groups[1].Value; }
        var first = Guest();
        Assert.StartsWith("Guest", first);
        Assert.NotEqual(first, Guest());
    }
}
