/*
 * Drives the game with scripted input of wait, click and screen lines, then checks the captured
 * text output and the saved data. Lines beginning "# " are marks, and the onMark callback runs
 * when the script reaches one. The freezer tests first prepare a data directory in which the
 * freezer rocket can be unlocked and run the shared Unlock script before playing on.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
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
        // The story clicks through the intro, the steps play the tutorial with one shot, and the
        // final skip and screen capture the end state.
        GameRun run = GameRun.Play(Story + Steps + "click _skipButton\nwait 3\nscreen\n", onMark: GameRun.Aim("_lastTooltip", 80));

        Assert.Contains("text state 6/_lastTooltip", run.Output);
        string end = GameRun.LastScreen(run.Output);
        Assert.Contains("[victoryPopup]", end);
        Assert.DoesNotContain("[tutorial]", end);
        Assert.Equal(2, (int)run.Data["kills"]);
    }

    private const string Unlock = "wait 12\nclick _armory\nwait 1\nclick player_freezer_rocket/_button\nwait 1\nclick unlockPopup/_okButton\nwait 2\nclick nextButton\nwait 2\nclick nextButton\nwait 3\nscreen\n";

    private static string FreezerDataDir()
    {
        return GameRun.PreparedDataDir(d =>
        {
            d["coins"] = 500;
            d["availableArmory"] = 2;
            d["starsPerLevel"] = JArray.Parse("[{\"levelNumber\":1,\"stars\":3},{\"levelNumber\":2,\"stars\":3}]");
            // The first ammo entry starts at zero so that the last assertion of the freezer test
            // can show it is restored after the tutorial refills it.
            d["weaponsAmmo"]["weaponsAmmo"][0]["ammoCount"] = 0;
        });
    }

    [Fact]
    public void FreezerTutorialFollowsUnlockingTheFreezerRocket()
    {
        string dir = FreezerDataDir();
        GameRun run = GameRun.Play(Unlock + "click _shootButton\nwait 3\nscreen\n# aim\nclick freezerTutorial/_skipButton\nwait 2\nscreen\n", dir, onMark: GameRun.Aim("button state 2", 60));

        // Text before the first marker is dropped, so index 0 is the screen that ends Unlock,
        // index 1 follows the shot, and the last follows the skip.
        string[] screens = run.Output.Split("== screen").Skip(1).ToArray();
        Assert.Contains("[freezerTutorial]", screens[0]);
        Assert.Equal(3, Regex.Matches(screens[0], "aircraft plane1!z").Count);
        Assert.Contains("button state 0/_shootButton", screens[0]);
        Assert.Matches("aircraft plane1!z at \\([^)]*\\) hp 25.0", screens[1]);
        Assert.DoesNotContain("_shootButton", screens[1]);
        Assert.DoesNotContain("aircraft", screens[screens.Length - 2]);
        Assert.DoesNotContain("[freezerTutorial]", screens[screens.Length - 1]);
        Assert.Contains("text _weaponName: Freezer rocket", screens[screens.Length - 1]);
        Assert.Contains("text _freezerRocket/_textCounter/_text:  5 ", screens[screens.Length - 1]);
        // The basic rockets that the tutorial refilled go back to the none the player had.
        Assert.Equal(0, (int)run.Data["weaponsAmmo"]["weaponsAmmo"][0]["ammoCount"]);
    }

    [Fact]
    public void FreezerTutorialStartedAgainSpawnsItsThreePlanes()
    {
        // The before callback hands over a type resolver, and the mark callback uses it to reach
        // the current level by reflection and restart it.
        Func<string, Type> type = null;
        GameRun run = GameRun.Play(Unlock + "# restart\nwait 3\nscreen\n", FreezerDataDir(), before: t => type = t, onMark: (mark, output) =>
        {
            object manager = type("Game, Game").GetProperty("TrueLevelManager").GetValue(null);
            object level = manager.GetType().GetProperty("currentLevel").GetValue(manager);
            level.GetType().GetMethod("restart").Invoke(level, null);
            return null;
        });

        // After the restart the three freezer tutorial planes must appear again, as on the first
        // run.
        Assert.Equal(3, Regex.Matches(GameRun.LastScreen(run.Output), "aircraft plane1!z").Count);
    }
}
