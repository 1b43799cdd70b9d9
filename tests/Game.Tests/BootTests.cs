/*
 * Launches the game through GameRun.Play, either with no folder or with a new one whose prefs.json
 * marks the first launch as done, then checks the screen dumps and saved data. The third test
 * calls the game's static debug method by reflection at a mark.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

/// <summary>The start: a first launch shows the preloader, then the tutorial with its opening
/// story; a later launch shows the main screen.</summary>
public class BootTests
{
    [Fact]
    public void FirstLaunchShowsPreloaderThenTutorialWithOpeningStory()
    {
        GameRun run = GameRun.Play("wait 1\nscreen\nwait 11\nscreen\n");

        // Split keeps the output before the first dump as screens[0], so the dumps at 1 s and 12 s
        // are screens[1] and screens[2].
        string[] screens = run.Output.Split("== screen");
        Assert.Contains("[preloader]", screens[1]);
        Assert.DoesNotContain("[tutorial]", screens[1]);
        Assert.Contains("[tutorial]", screens[2]);
        Assert.Contains("[plot]", screens[2]);
        Assert.Contains("Enemy aircraft are approaching our coast!", screens[2]);
        Assert.DoesNotContain("[preloader]", screens[2]);
        Assert.Equal(5, (int)run.Data["lives"]);
    }

    [Fact]
    public void LaterLaunchShowsMainScreenWithMapAndResources()
    {
        string dir = GameRun.NewDataDir();
        // IS_FIRST_LAUNCH set to 0 makes this a later launch, so no tutorial appears.
        File.WriteAllText(Path.Combine(dir, "prefs.json"), "{\"IS_FIRST_LAUNCH\": 0}");

        GameRun run = GameRun.Play("wait 12\nscreen\n", dir);

        Assert.Contains("[main]", run.Output);
        Assert.Contains("button _armory", run.Output);
        Assert.Contains("[map]", run.Output);
        Assert.Contains("button chapterContainer/level(Clone)[0]\n", run.Output);
        Assert.Contains("button chapterContainer/level(Clone)[1] (disabled)", run.Output);
        Assert.Contains("[resources]", run.Output);
        Assert.Contains("lives 5/5", run.Output);
        // The spaces around 0 keep the match from accepting a longer number.
        Assert.Contains("text _coins/_text:  0 ", run.Output);
        Assert.Contains("text _upgradePoints/_text:  0 ", run.Output);
        Assert.DoesNotContain("[tutorial]", run.Output);
    }

    [Fact]
    public void DebugTextHeadsEachCallersMessages()
    {
        string dir = GameRun.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "prefs.json"), "{\"IS_FIRST_LAUNCH\": 0}");
        Func<string, Type> type = null;
        GameRun run = GameRun.Play("wait 12\n# debug\nscreen\n", dir, t => type = t, (mark, output) =>
        {
            MethodInfo debug = type("Game, Game").GetMethod("debug");
            debug.Invoke(null, new object[] { "first", "map" });
            debug.Invoke(null, new object[] { "second", null });
            return null;
        });

        // Both debug calls contribute to this string in order: the first passes map as the second
        // argument, the second passes null.
        Assert.Contains("-----map first ----- second", run.Output);
    }
}
