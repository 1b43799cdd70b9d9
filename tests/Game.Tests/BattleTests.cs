/*
 * Each test prepares a save folder through GameRun.PreparedDataDir, often seeding its JSON with
 * passed levels, unlock bits or ammo, and then gives GameRun.Play a script of wait, click, tap and
 * screen commands and "# name" marks. At a mark, onMark gets the mark and the output so far and
 * returns further commands or null. before gets a resolver from type names to the game's types for
 * reflection. The assertions read the screen dumps in Output, split on "== screen", and the saved
 * Data and Prefs.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The battle jobs, played from the start with the commands a player's touches stand
/// for.</summary>
public class BattleTests
{
    /// <summary>
    /// Waits out the preloader, opens the map's first level button, clicks two nextButton steps and
    /// the level info popup, and then waits 6 s. The scripts for the other levels have no
    /// nextButton steps.
    /// </summary>
    private const string OpenLevel1 = "wait 12\nclick level(Clone)[0]\nwait 2\nclick nextButton\nwait 2\nclick nextButton\nwait 2\nclick popupLevelInfo/_okButton\nwait 6\n";

    /// <summary>
    /// Gives three stars to each of levels 1 through levels; for example, Passed(2) yields
    /// [{levelNumber:1,stars:3},{levelNumber:2,stars:3}]. The map button with index levels then
    /// opens the following level, as in Passed(9) with button [9] for level 10.
    /// </summary>
    private static string Passed(int levels)
    {
        return new JArray(Enumerable.Range(1, levels).Select(i => new JObject { ["levelNumber"] = i, ["stars"] = 3 })).ToString();
    }

    [Fact]
    public void CampaignLevelIsWonAndTheNextLevelOpens()
    {
        string dir = GameRun.PreparedDataDir();
        // Aim gets the popup text that ends the aim mark and a bound of 120; after the win, the
        // script closes the victory popup to get back to the map.
        GameRun run = GameRun.Play(OpenLevel1 + "screen\n# aim\nwait 6\nscreen\nclick victoryPopup/_okButton\nwait 3\nscreen\n", dir, onMark: GameRun.Aim("[victoryPopup]", 120));

        JObject data = run.Data;
        Assert.Equal(3, (int)data["starsPerLevel"].Single(s => (int)s["levelNumber"] == 1)["stars"]);
        Assert.Equal(5, (int)data["kills"]);
        Assert.True((int)data["coins"] > 0);
        // A first win of level 1 pays 2 upgrade points; the replay test below expects half of
        // that.
        Assert.Equal(2, (int)data["upgradePoints"]);
        string map = GameRun.LastScreen(run.Output);
        // The trailing newline fails the match if the line ends in " (disabled)", so button [1]
        // must be open while [2] stays locked.
        Assert.Contains("button chapterContainer/level(Clone)[1]\n", map);
        Assert.Contains("button chapterContainer/level(Clone)[2] (disabled)", map);
    }

    [Fact]
    public void SpeedUpJustBeforeTheScoreCountShowsTheScoreOnce()
    {
        // One kill for a score, the rest by the pause menu's instant win; the speed-up comes just
        // before the score would start counting, about 4 s after the victory popup appears.
        string dir = GameRun.PreparedDataDir();
        var aim = GameRun.Aim("KILLS 1", 120);
        // Limits the polling for the popup: looks-- > 0 allows 400 polls 0.02 s apart, about 8 s,
        // after which the speed-up is sent anyway.
        int looks = 400;
        GameRun run = GameRun.Play(OpenLevel1 + "screen\n# aim\nclick _pauseButton\nclick _instaWin\nclick pausePopup/_backButton\n# won\n", dir, onMark: (mark, output) =>
        {
            if (mark == "aim") return aim(mark, output);
            // Until the victory popup shows, each poll ends in the won mark again, so this
            // callback runs once per poll.
            if (!GameRun.LastScreen(output).Contains("[victoryPopup]") && looks-- > 0) return "wait 0.02\nscreen\n# won\n";
            // 3.95 s after the popup, the speed-up is clicked; 30 dumps 0.02 s apart then cover
            // 0.6 s of the count.
            return "wait 3.95\nclick _speedUpButton\n" + string.Concat(Enumerable.Repeat("wait 0.02\nscreen\n", 30));
        });

        // Every dump's score must equal the last one, so a partly counted score must never have
        // been shown.
        string[] scores = System.Text.RegularExpressions.Regex.Matches(run.Output, @"textCounter/_text: Score:  (\d+)").Select(m => m.Groups[1].Value).ToArray();
        Assert.NotEmpty(scores);
        Assert.All(scores, score => Assert.Equal(scores[scores.Length - 1], score));
    }

    [Fact]
    public void ReplayingALevelPaysHalfItsReward()
    {
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = JArray.Parse(Passed(1)));
        GameRun run = GameRun.Play(OpenLevel1 + "screen\n# aim\nscreen\n", dir, onMark: GameRun.Aim("[victoryPopup]", 120));

        Assert.Contains("[victoryPopup]", GameRun.LastScreen(run.Output));
        // With level 1 already passed, the same win pays 1 upgrade point instead of 2.
        Assert.Equal(1, (int)run.Data["upgradePoints"]);
    }

    [Fact]
    public void BossLevelEndsWithTheBossShotDown()
    {
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = JArray.Parse(Passed(9)));
        // Nine passed levels open button [9], the boss level, with no nextButton steps and a
        // larger aim bound of 400; level 10's stars must be saved.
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
        // The script never fires, so each wait 150 is expected to end in a loss. The first loss
        // leaves 1/5 lives and the lose popup, the retry starts with a full tower, and the second
        // loss ends at the fatality popup with 0 lives.
        GameRun run = GameRun.Play(OpenLevel1 + "wait 150\nscreen\nclick losePopup/okButton\nwait 2\nscreen\nclick popupLevelInfo/_okButton\nwait 1\nscreen\nwait 150\nscreen\n", dir);

        // Skip(1) drops the output before the first dump, so screens[0] is the first screen
        // command's dump.
        string[] screens = run.Output.Split("== screen").Skip(1).ToArray();
        Assert.Contains("[losePopup]", screens[0]);
        Assert.Contains("lives 1/5", screens[0]);
        Assert.Matches("text tip: \\S+", screens[0]);
        Assert.Contains("[popupLevelInfo]", screens[1]);
        Assert.Contains("tower hp 100/100", screens[2]);
        Assert.Contains("[fatalityPopup]", screens[3]);
        Assert.Equal(0, (int)run.Data["lives"]);
    }

    [Fact]
    public void PauseResumeRestartAndExitThroughTheConfirmPopup()
    {
        string dir = GameRun.PreparedDataDir();
        const string Pause = "click _pauseButton\nwait 1\n";
        // The script runs three rounds of pausing. The first mutes both sounds and resumes; the
        // second restarts, confirms the level and fires once with tap 0 6; the third goes to the
        // menu and confirms the exit. Together they give dumps 0 to 7.
        GameRun run = GameRun.Play(OpenLevel1 + Pause + "screen\nclick muteSound\nclick muteMusic\nwait 2\nscreen\nclick pausePopup/_backButton\nwait 2\nscreen\n"
            + Pause + "click _restartButton\nwait 1\nscreen\nclick popupLevelInfo/_okButton\nwait 10\nscreen\ntap 0 6\nwait 1\nscreen\n"
            + Pause + "click _menuButton\nwait 1\nscreen\nclick confirmExitPopup/_okButton\nwait 2\nscreen\n", dir);

        string[] screens = run.Output.Split("== screen").Skip(1).ToArray();
        Assert.Contains("(paused)", screens[0]);
        // muteSound shows [on] before its click and [off] after it, which matches the saved
        // sound_enabled of 0.
        Assert.Contains("toggle muteSound [on]", screens[0]);
        Assert.Contains("toggle muteSound [off]", screens[1]);
        Assert.Contains("(paused)", screens[1]);
        Assert.DoesNotContain("(paused)", screens[2]);
        Assert.DoesNotContain("[pausePopup]", screens[2]);
        Assert.Contains("[popupLevelInfo]", screens[3]);
        Assert.DoesNotContain("(paused)", screens[4]);
        Assert.Contains("aircraft plane1!z", screens[4]);
        // The tap at (0, 6) spends one round from slot 0, taking it from 30 to 29.
        Assert.Contains(Slots + "[0]/Ammo: 30", screens[4]);
        Assert.Contains(Slots + "[0]/Ammo: 29", screens[5]);
        Assert.Contains("[confirmExitPopup]", screens[6]);
        Assert.Contains("[main]", screens[7]);
        Assert.DoesNotContain("[pausePopup]", screens[7]);
        Assert.DoesNotContain("[hud]", screens[7]);
        Assert.Equal(0, (int)run.Prefs["sound_enabled"]);
        Assert.Equal(0, (int)run.Prefs["music_enabled"]);
        Assert.Equal(4, (int)run.Data["lives"]);
    }

    [Fact]
    public void ARestartedLevelShowsItsFirstWaveForItsFiveSeconds()
    {
        string dir = GameRun.PreparedDataDir();
        // Replace shortens only the last wait of OpenLevel1 to 3 s, since no other step reads
        // "wait 6\n". The restart therefore comes about 4 s into the level, and 5 s after it Wave
        // 1 must still be on the panel.
        GameRun run = GameRun.Play(OpenLevel1.Replace("wait 6\n", "wait 3\n") + "click _pauseButton\nwait 0.5\nclick _restartButton\nwait 0.5\nclick popupLevelInfo/_okButton\nwait 5\nscreen\n", dir);

        Assert.Contains("text _wave panel/_wave: Wave 1", GameRun.LastScreen(run.Output));
    }

    private const string Slots = "_landscapePanel/_regularWeaponsContainer panel/_regularWeaponsContainer/weapon slot(Clone)";

    [Fact]
    public void WeaponSlotsSwitchAndSpecialWeaponsFire()
    {
        string dir = GameRun.PreparedDataDir(d =>
        {
            d["starsPerLevel"] = JArray.Parse(Passed(2));
            // Sets unlock bits 1, 2 and 8, for a total of 11, and saves ammo for weapon types 0, 1
            // and 17.
            d["unlocks"] = 1 | 2 | 8;
            d["weaponsAmmo"] = JObject.Parse("{\"weaponsAmmo\":[{\"weaponType\":0,\"ammoCount\":30},{\"weaponType\":1,\"ammoCount\":10},{\"weaponType\":17,\"ammoCount\":5}]}");
        });
        const string Start = "wait 12\nclick level(Clone)[2]\nwait 2\nclick popupLevelInfo/_okButton\nwait 2\nclick newEntityPreviewPopup/_okButton\nwait 1\nclick newEnemyPopup/_backButton\nwait 2\n";
        // Selects regular slot [1] and taps (2, 5), then special slot [0] and taps (-2, 5). Each
        // shot costs one round, taking slot [1] from 10 to 9 and the special slot from 5 to 4; the
        // 4 is saved under type 17.
        GameRun run = GameRun.Play(Start + "click " + Slots + "[1]\nwait 1\nscreen\ntap 2 5\nwait 2\n"
            + "click _specialWeaponsContainer/weapon slot(Clone)[0]\nwait 1\nscreen\ntap -2 5\nwait 2\nscreen\n", dir);

        string[] screens = run.Output.Split("== screen").Skip(1).ToArray();
        Assert.Contains("toggle " + Slots + "[1] [on]", screens[0]);
        Assert.Contains("toggle " + Slots + "[0] [off]", screens[0]);
        Assert.Contains("_specialWeaponsContainer/weapon slot(Clone)[0] [on]", screens[1]);
        Assert.Contains("_specialWeaponsContainer/weapon slot(Clone)[0]/Ammo: 4", screens[2]);
        Assert.Contains(Slots + "[1]/Ammo: 9", screens[2]);
        Assert.Equal(4, (int)run.Data["weaponsAmmo"]["weaponsAmmo"].Single(a => (int)a["weaponType"] == 17)["ammoCount"]);
    }

    [Fact]
    public void NewEnemyOfAnotherVariantIsIntroducedByItsConfig()
    {
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = JArray.Parse(Passed(2)));
        GameRun run = GameRun.Play("wait 12\nclick level(Clone)[2]\nwait 2\nclick popupLevelInfo/_okButton\nwait 2\nscreen\n", dir, before: type =>
        {
            // Level 3 brings in the improved variant of its new enemy.
            type("LevelsConfig, Game").GetMethod("Init").Invoke(null, null);
            // Init has to run first; FlattenHierarchy lets GetProperty find the public static
            // instance even where a base class declares it.
            dynamic config = type("LevelsConfig, Game").GetProperty("instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
            // Level 3, which button [2] opens after two passed levels, gets plane2!i as the second
            // enemy of its second wave.
            config.levels[3].waves[1].enemies[1] = "plane2!i";
        });

        Assert.Contains("[newEntityPreviewPopup]\n  text header: New enemy\n", GameRun.LastScreen(run.Output));
    }

    /// <summary>Opens the map's level button index, which introduces a new enemy.</summary>
    private static string OpenLevelWithNewEnemy(int index)
    {
        return "wait 12\nclick level(Clone)[" + index + "]\nwait 2\nclick popupLevelInfo/_okButton\nwait 2\nclick newEntityPreviewPopup/_okButton\nwait 1\nclick newEnemyPopup/_backButton\n";
    }

    [Fact]
    public void ModulesAidJetsAndTheSuperPlaneHelpInBattle()
    {
        string dir = GameRun.PreparedDataDir(d =>
        {
            d["starsPerLevel"] = JArray.Parse(Passed(5));
            d["unlocks"] = 1 | 512 | 1024 | 2048 | 4096;
        });
        // Sets unlock bits 1, 512, 1024, 2048 and 4096; the script runs 35 rounds of 3 s, 105 s in
        // all, each ending at the pick mark.
        string script = OpenLevelWithNewEnemy(5) + string.Concat(Enumerable.Repeat("wait 3\nscreen\n# pick\n", 35));
        bool tapped = false, picked = false;
        GameRun run = GameRun.Play(script, dir, onMark: (mark, output) =>
        {
            // The first aid box is tapped until it has landed and is picked up; the tower is then
            // left to the enemies.
            var box = System.Text.RegularExpressions.Regex.Match(GameRun.LastScreen(output), @"projectile AidBox0 at \(([-\d.]+), ([-\d.]+)\)");
            // picked turns true at the first dump without a box after a tap and stays true, so
            // only the first aid box is chased.
            picked |= tapped && !box.Success;
            if (picked || !box.Success) return null;
            tapped = true;
            // Taps the box's own coordinates as read from the dump; for example, "projectile
            // AidBox0 at (1.5, -3.2)" becomes tap 1.5 -3.2.
            return "tap " + box.Groups[1].Value + " " + box.Groups[2].Value + "\nwait 0.5\nscreen\n";
        });

        Assert.Contains("_moduleStatus: Shield enabled", run.Output);
        Assert.Matches("_moduleStatus: \\w+ disabled", run.Output);
        Assert.Contains("aircraft aid-jet!z", run.Output);
        Assert.Contains("aircraft plane1!i", run.Output);
        var hp = System.Text.RegularExpressions.Regex.Matches(run.Output, @"tower hp (\d+)/").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        // Pairs each tower hp reading with the next one: hp 80, 70, 95 gives (80, 70) and (70,
        // 95), and the second pair shows a rise.
        Assert.Contains(hp.Zip(hp.Skip(1)), pair => pair.Second > pair.First);
    }

    /// <summary>A member of a game object of the run, public or not, or a static one of a type.</summary>
    private static object Get(object of, string name)
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        Type type = of as Type ?? of.GetType();
        object target = of is Type ? null : of;
        // Looks for a property first, then a field; a Type yields its static member through a null
        // target. If neither exists, GetField gives null and the call throws.
        return type.GetProperty(name, Any) != null ? type.GetProperty(name, Any).GetValue(target) : type.GetField(name, Any).GetValue(target);
    }

    [Fact]
    public void AHitBelowTheThresholdsSmokesTheTowerAndPlaysTheShieldsStop()
    {
        string dir = GameRun.PreparedDataDir(d =>
        {
            d["starsPerLevel"] = JArray.Parse(Passed(5));
            d["unlocks"] = 1 | 512;
        });
        Func<string, Type> type = null;
        var looks = new System.Collections.Generic.List<bool[]>();
        // before only keeps the resolver for the callback. The hit mark comes 1 s after the
        // new-enemy popups close, and the look marks come 0.5 s and 1.5 s after the hit.
        GameRun.Play(OpenLevelWithNewEnemy(5) + "wait 1\n# hit\nwait 0.5\n# look\nwait 1\n# look\n", dir, before: t => type = t, onMark: (mark, output) =>
        {
            // The shield takes 30% off, so the hit leaves the tower 9 hp, below both smokes and the
            // shield's threshold.
            object tower = Get(type("Game, Game"), "playerBase");
            // 130 damage less the 30% shield is 130 × 0.7 = 91, so from 100 hp the tower keeps 9.
            if (mark == "hit") tower.GetType().GetMethod("ReceiveDamage").Invoke(tower, new object[] { null, null, 130f });
            object holder = Get(Get(type("Game, Game"), "ActiveEquipment"), "modulesHolder");
            object shield = holder.GetType().GetMethod("getModuleByType").Invoke(holder, new[] { Enum.Parse(type("ModuleType, Game"), "shield") });
            // Each look records the active flags of the first smoke, the second smoke and the
            // shield animator's object, in that order; the shield's object must be off by the
            // second look.
            if (mark == "look") looks.Add(new[] { "_firstSmoke", "_secondSmoke" }.Select(n => Get(tower, n)).Append(Get(Get(shield, "_shieldAnimator"), "gameObject")).Select(go => (bool)Get(go, "activeSelf")).ToArray());
            return null;
        });

        Assert.Equal(new[] { true, true, true }, looks[0]);
        Assert.Equal(new[] { true, true, false }, looks[1]);
    }

    [Fact]
    public void ReinforcementsShootDownTheAircraftInFlight()
    {
        string dir = GameRun.PreparedDataDir(d =>
        {
            d["starsPerLevel"] = JArray.Parse(Passed(5));
            d["unlocks"] = 1 | 4096;
        });
        // Sets unlock bits 1 and 4096; within 6 s of level 6, reinforcements must kill one
        // aircraft and pay coins.
        GameRun run = GameRun.Play(OpenLevelWithNewEnemy(5) + "wait 6\nscreen\n", dir);

        string screen = GameRun.LastScreen(run.Output);
        Assert.Contains("_moduleStatus: Reinforcements enabled", screen);
        Assert.Contains("_kills: KILLS 1", screen);
        Assert.Contains("_coinsText: +", screen);
    }

    [Fact]
    public void StealthBomberIsHiddenUntilItIsInTheRadarsArea()
    {
        string dir = GameRun.PreparedDataDir(d =>
        {
            d["starsPerLevel"] = JArray.Parse(Passed(16));
            d["unlocks"] = 1 | 2048;
            // Gives the player_radar controller its area_1, area_2 and area_3 upgrades.
            d["upgraedes"] = JArray.Parse("[{\"controllerName\":\"player_radar\",\"upgradeNameIds\":[\"area_1\",\"area_2\",\"area_3\"]}]");
        });
        GameRun run = GameRun.Play(OpenLevelWithNewEnemy(16) + string.Concat(Enumerable.Repeat("wait 1\nscreen\n", 25)), dir);

        // Undamaged, the bomber shows only near the tower (5 units) or inside the radar's area.
        var seen = System.Text.RegularExpressions.Regex.Matches(run.Output, @"aircraft bomber1-f117!z at \(([-\d.]+), ([-\d.]+)\) hp 30.0( \(hidden\))?\n")
            .Select(m => (distance: Math.Sqrt(Math.Pow(double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 2) + Math.Pow(double.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture), 2)), hidden: m.Groups[3].Success)).ToList();
        // Distance is measured from the origin, so a bomber at (4.5, 4.5) is about 6.36 away. One
        // sighting must be hidden and one shown beyond 6 units, past the 5-unit reach, where only
        // the radar can reveal it.
        Assert.Contains(seen, s => s.hidden);
        Assert.Contains(seen, s => !s.hidden && s.distance > 6);
    }

    [Fact]
    public void SurvivalLevelIsWonByLastingItsTime()
    {
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = JArray.Parse(Passed(6)));
        // Button [6] after six passed levels opens a timed level with its own info popup; winning
        // it saves level 7's stars.
        GameRun run = GameRun.Play("wait 12\nclick level(Clone)[6]\nwait 2\nscreen\nclick popupTimedLevelInfo/_okButton\nwait 2\nscreen\n# aim\n", dir, onMark: GameRun.Aim("[victoryPopup]", 200));

        Assert.Contains("Withstand 30 seconds", run.Output);
        Assert.Contains("Survive until the end", GameRun.LastScreen(run.Output));
        Assert.Contains(run.Data["starsPerLevel"], s => (int)s["levelNumber"] == 7);
    }

    [Fact]
    public void FruitNinjaLevelIsWonByShootingItsGroups()
    {
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = JArray.Parse(Passed(8)));
        // Button [8] opens level 9 with an aim bound of 300.
        GameRun run = GameRun.Play("wait 12\nclick level(Clone)[8]\nwait 2\nclick popupLevelInfo/_okButton\nwait 2\nscreen\n# aim\n", dir, onMark: GameRun.Aim("[victoryPopup]", 300));

        Assert.Contains("[victoryPopup]", GameRun.LastScreen(run.Output));
        Assert.Contains(run.Data["starsPerLevel"], s => (int)s["levelNumber"] == 9);
    }

    [Fact]
    public void EndlessModeEndsWithItsHighScoresAndStatistics()
    {
        // Marks level numbers 0 to 34 as passed with three stars each, unlike Passed, which starts
        // at 1.
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = JArray.Parse(new JArray(Enumerable.Range(0, 35).Select(i => new JObject { ["levelNumber"] = i, ["stars"] = 3 })).ToString()));
        GameRun run = GameRun.Play("wait 12\nclick _endlessLevel\nwait 2\nclick popupEndlessLevelInfo/_okButton\nwait 3\nscreen\n# aim\nclick infoButton\nwait 1\nscreen\n", dir, onMark: GameRun.Aim("New high score!", 600));

        Assert.Contains("text _waveRewardEndless: +", run.Output);
        string[] screens = run.Output.Split("== screen").Skip(1).ToArray();
        // The aim mark ends at the new high score, so the second-last dump is that finish screen
        // and the last is the statistics shown after infoButton.
        string finish = screens[screens.Length - 2];
        Assert.Contains("text headerHolder/header: New high score!", finish);
        Assert.Contains("[endlessStatistics]", screens[screens.Length - 1]);
        JObject data = run.Data;
        Assert.True((int)data["highScoreEndless"] > 0);
        Assert.True((int)data["killsEndless"] > 0);
        Assert.True((int)data["rewardsEndless"] > 0);
    }
}
