using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The battle jobs, played from the start with the commands a player's touches stand
/// for.</summary>
public class BattleTests
{
    private const string OpenLevel1 = "wait 12\nclick level(Clone)[0]\nwait 2\nclick nextButton\nwait 2\nclick nextButton\nwait 2\nclick popupLevelInfo/_okButton\nwait 6\n";

    private static string Passed(int levels)
    {
        return new JArray(Enumerable.Range(1, levels).Select(i => new JObject { ["levelNumber"] = i, ["stars"] = 3 })).ToString();
    }

    [Fact]
    public void CampaignLevelIsWonAndTheNextLevelOpens()
    {
        string dir = GameRun.PreparedDataDir();
        GameRun run = GameRun.Play(OpenLevel1 + "screen\n# aim\nscreen\nclick victoryPopup/_okButton\nwait 3\nscreen\n", dir, onMark: GameRun.Aim("[victoryPopup]", 120));

        JObject data = run.Data;
        Assert.Equal(3, (int)data["starsPerLevel"].Single(s => (int)s["levelNumber"] == 1)["stars"]);
        Assert.Equal(5, (int)data["kills"]);
        Assert.True((int)data["coins"] > 0);
        Assert.Equal(2, (int)data["upgradePoints"]);
        string map = GameRun.LastScreen(run.Output);
        Assert.Contains("button chapterContainer/level(Clone)[1]\n", map);
        Assert.Contains("button chapterContainer/level(Clone)[2] (disabled)", map);
    }

    [Fact]
    public void BossLevelEndsWithTheBossShotDown()
    {
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = JArray.Parse(Passed(9)));
        GameRun run = GameRun.Play("wait 12\nclick level(Clone)[9]\nwait 2\nclick popupLevelInfo/_okButton\nwait 4\nscreen\n# aim\nscreen\n", dir, onMark: GameRun.Aim("[victoryPopup]", 400));

        Assert.Contains("aircraft boss1!z", run.Output);
        Assert.Contains("[victoryPopup]", GameRun.LastScreen(run.Output));
        Assert.Contains(run.Data["starsPerLevel"], s => (int)s["levelNumber"] == 10);
    }

    [Fact]
    public void LosingCostsLivesUntilTheFatalityPopup()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string dir = GameRun.PreparedDataDir(d => { d["lives"] = 2; d["lifeRecoveredAt"] = now; });
        GameRun run = GameRun.Play(OpenLevel1 + "wait 150\nscreen\nclick losePopup/okButton\nwait 2\nscreen\nclick popupLevelInfo/_okButton\nwait 1\nscreen\nwait 150\nscreen\n", dir);

        string[] screens = run.Output.Split("== screen").Skip(1).ToArray();
        Assert.Contains("[losePopup]", screens[0]);
        Assert.Contains("lives 1/5", screens[0]);
        Assert.Matches("text tip: \\S+", screens[0]);
        Assert.Contains("[popupLevelInfo]", screens[1]);
        Assert.Contains("tower hp 100/100", screens[2]);
        Assert.Contains("[fatalityPopup]", screens[3]);
        Assert.Equal(0, (int)run.Data["lives"]);
    }
}
