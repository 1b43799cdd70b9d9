using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The battle jobs, played from the start with the commands a player's touches stand
/// for.</summary>
public class BattleTests
{
    private const string OpenLevel1 = "wait 12\nclick level(Clone)[0]\nwait 2\nclick nextButton\nwait 2\nclick nextButton\nwait 2\nclick popupLevelInfo/_okButton\nwait 6\n";

    [Fact]
    public void CampaignLevelIsWonAndTheNextLevelOpens()
    {
        string dir = GameRun.PreparedDataDir();
        GameRun run = GameRun.Play(OpenLevel1 + "screen\n# aim\nscreen\nclick victoryPopup/_okButton\nwait 3\nscreen\n", dir, onMark: GameRun.Aim("victoryPopup", 120));

        JObject data = run.Data;
        Assert.Equal(3, (int)data["starsPerLevel"].Single(s => (int)s["levelNumber"] == 1)["stars"]);
        Assert.Equal(5, (int)data["kills"]);
        Assert.True((int)data["coins"] > 0);
        Assert.Equal(2, (int)data["upgradePoints"]);
        string map = GameRun.LastScreen(run.Output);
        Assert.Contains("button chapterContainer/level(Clone)[1]\n", map);
        Assert.Contains("button chapterContainer/level(Clone)[2] (disabled)", map);
    }
}
