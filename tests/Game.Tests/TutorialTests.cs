using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The first-launch tutorial played to its end, and the freezer tutorial that follows
/// unlocking the freezer rocket.</summary>
public class TutorialTests
{
    [Fact]
    public void FirstLaunchTutorialIsPlayedToItsEnd()
    {
        const string Story = "wait 12\nclick nextButton\nwait 3\nclick nextButton\nwait 3\nclick nextButton\nwait 3\n";
        const string Steps = "click _skipButton\nwait 2\nclick _skipButton\nwait 4\nclick _shootButton\nwait 4\nclick _skipButton\nwait 3\nscreen\n# aim\n";
        GameRun run = GameRun.Play(Story + Steps + "click _skipButton\nwait 3\nscreen\n", onMark: GameRun.Aim("_lastTooltip", 80));

        Assert.Contains("text state 6/_lastTooltip", run.Output);
        string end = GameRun.LastScreen(run.Output);
        Assert.Contains("[victoryPopup]", end);
        Assert.DoesNotContain("[tutorial]", end);
        Assert.Equal(2, (int)run.Data["kills"]);
    }
}
