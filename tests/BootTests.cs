using System.IO;
using Xunit;

public class BootTests
{
    [Fact]
    public void FreshStartShowsHudAndIntro()
    {
        var screen = GameRun.Play(GameRun.NewDataDir(), "show");
        Assert.Contains("HUD", screen);
        Assert.Contains("IntroScreen", screen);
        Assert.Contains("BtnGuest", screen);
    }

    [Fact]
    public void SaveIsReadBackAfterRestart()
    {
        var dir = GameRun.NewDataDir();
        GameRun.Play(dir, "tap BtnGuest", "tap 30", "tap ContinueButton");
        Assert.Contains("\"age\": 30", File.ReadAllText(Path.Combine(dir, "save.json")));
        var screen = GameRun.Play(dir, "show");
        Assert.DoesNotContain("IntroScreen", screen);
        Assert.Contains("HorseAppearanceScreen", screen);
        Assert.DoesNotContain("Exception", File.ReadAllText(Path.Combine(dir, "stderr.log")));
    }
}
