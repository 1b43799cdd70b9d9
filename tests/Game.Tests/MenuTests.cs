/*
 * Plays the game from boot through a scripted command text, one Play call per run, and checks the
 * screen dumps, the saved data, the saved preferences and the log that each run leaves. Each test
 * prepares a data directory, sometimes with the default saved data altered, and hands GameRun.Play
 * a newline-separated script of wait, click, key, focus, screen and quit commands. A line starting
 * with # is a mark where the onMark callback runs. The before callback receives the game's type
 * lookup, which lets a test reach running objects. Tests that call Play twice on one directory
 * depend on the first run having written its progress there.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The menu and progress jobs, played from the start with the commands a player's
/// touches and keys stand for.</summary>
public class MenuTests
{
    /// <summary>
    /// Builds a starsPerLevel array that gives three stars to each listed level number; for
    /// example, Stars(1, 2) yields two entries, levels 1 and 2, each with 3 stars.
    /// </summary>
    private static JArray Stars(params int[] levels)
    {
        return new JArray(levels.Select(i => new JObject { ["levelNumber"] = i, ["stars"] = 3 }));
    }

    private static string[] Screens(GameRun run)
    {
        // Everything before the first "== screen" marker is boot output, so Skip(1) makes index 0
        // the dump of the first screen command, index 1 the second, and so on.
        return run.Output.Split("== screen").Skip(1).ToArray();
    }

    private static int Ammo(JObject data, int weaponType)
    {
        // Reads the nested weaponsAmmo.weaponsAmmo list. Single throws when the weapon type has no
        // entry or more than one, so a malformed save fails the test instead of giving a wrong
        // count.
        return (int)data["weaponsAmmo"]["weaponsAmmo"].Single(a => (int)a["weaponType"] == weaponType)["ammoCount"];
    }

    /// <summary>The running game's WindowManager, for a direct call where no touch reaches.</summary>
    private static dynamic Ui(Func<string, Type> game)
    {
        // Resolves the Game type through the running game's lookup and reads its static ui
        // property, which is why the target is null. The result is dynamic so that tests can call
        // its members by name.
        return game("Game, Game").GetProperty("ui").GetValue(null);
    }

    [Fact]
    public void MapShowsStarsLocksAndTheCurrentLevel()
    {
        // Levels 1 and 2 are saved with 3 and 1 stars, so the third map slot is the level to play
        // next and the fourth is still locked.
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = JArray.Parse("[{\"levelNumber\":1,\"stars\":3},{\"levelNumber\":2,\"stars\":1}]"));
        GameRun run = GameRun.Play("wait 12\nscreen\nclick level(Clone)[3]\nwait 1\nscreen\n", dir);

        string map = Screens(run)[0];
        Assert.Contains("stars chapterContainer/level(Clone)[0]: 3", map);
        Assert.Contains("stars chapterContainer/level(Clone)[1]: 1", map);
        // The slot after the last starred level carries the current-level frame, which shows its
        // number, 3.
        Assert.Contains("text chapterContainer/level(Clone)[2]/_currentLevelFrame/level: 3", map);
        Assert.Contains("button chapterContainer/level(Clone)[3] (disabled)", map);
        // Clicking the locked slot is logged as refused, and the second screen must show that no
        // level info popup opened.
        Assert.Contains("? level(Clone)[3] is not interactable", run.Output);
        Assert.DoesNotContain("[popupLevelInfo]", Screens(run)[1]);
    }

    [Fact]
    public void ArmoryUnlocksOnlyForEnoughCoins()
    {
        const string Unlock = "wait 12\nclick _armory\nwait 1\nclick player_freezer_rocket/_button\nwait 1\nclick unlockPopup/_okButton\nwait 1\nscreen\n";
        // Fifty coins are too few for the freezer rocket, so confirming the unlock must leave the
        // popup open and change neither the coins nor unlocks.
        string poor = GameRun.PreparedDataDir(d => { d["coins"] = 50; d["availableArmory"] = 2; });
        GameRun run = GameRun.Play(Unlock, poor);

        Assert.Contains("[unlockPopup]", Screens(run)[0]);
        Assert.Equal(50, (int)run.Data["coins"]);
        Assert.Equal(1, (int)run.Data["unlocks"]);
    }

    [Fact]
    public void ArmoryUpgradesAndUnlocksAreStillThereAfterARestart()
    {
        // One directory serves two runs: the first spends and then quits so that the save is
        // written, and the second reads it back.
        string dir = GameRun.PreparedDataDir(d => { d["coins"] = 500; d["upgradePoints"] = 20; d["availableArmory"] = 2 | 512; });
        // On the basic rocket, two Add clicks and one Minus click on the second modifier must
        // leave only damage_1; one ammo purchase follows.
        const string Upgrade = "click player_basic_rocket/_button\nwait 1\nclick _modificatorPrefab(Clone)[0]/Add\nwait 1\nclick _modificatorPrefab(Clone)[1]/Add\nwait 1\nclick _modificatorPrefab(Clone)[1]/Minus\nwait 1\nclick buyAmmo\nwait 1\nscreen\nclick armoryUpgrade/_backButton\nwait 1\n";
        // Unlocks the shield from the base tab, waits for the unlock to finish, then buys the
        // shield's first level.
        const string Module = "click _base\nwait 1\nclick player_shield/_button\nwait 1\nclick unlockPopup/_okButton\nwait 2\nclick player_shield/_button\nwait 1\nclick _modificatorPrefab(Clone)[0]/Add\nwait 1\n";
        GameRun run = GameRun.Play("wait 12\nclick _armory\nwait 1\n" + Upgrade + Module + "quit\n", dir);

        JObject data = run.Data;
        // The 20 points fall to 10 after the rocket and shield levels, so the Minus click must
        // refund what the second Add took.
        Assert.Equal(10, (int)data["upgradePoints"]);
        // The two subtractions follow the two coin spends in the script, in order: the ammo
        // purchase, then the shield unlock.
        Assert.Equal(500 - 2 - 150, (int)data["coins"]);
        Assert.Equal(21, Ammo(data, 0));
        Assert.Equal(1 | 512, (int)data["unlocks"]);
        Assert.Equal(new[] { "damage_1" }, data["upgraedes"].Single(u => (string)u["controllerName"] == "player_basic_rocket")["upgradeNameIds"].Select(t => (string)t));
        Assert.Equal(new[] { "shield_1" }, data["upgraedes"].Single(u => (string)u["controllerName"] == "player_shield")["upgradeNameIds"].Select(t => (string)t));

        // In the second run on the saved directory, the three screens show the rocket's upgrade
        // panel, the base tab and the shield's panel. The first-modifier prices must match the
        // levels that were bought and kept.
        GameRun again = GameRun.Play("wait 12\nclick _armory\nwait 1\nclick player_basic_rocket/_button\nwait 1\nscreen\nclick armoryUpgrade/_backButton\nclick _base\nwait 1\nscreen\nclick player_shield/_button\nwait 1\nscreen\n", dir);
        Assert.Contains("_modificatorPrefab(Clone)[0]/price: 6", Screens(again)[0]);
        Assert.Contains("button _baseView/_baseContainer/player_shield/_button", Screens(again)[1]);
        Assert.Contains("_modificatorPrefab(Clone)[0]/price: 8", Screens(again)[2]);
    }

    [Fact]
    public void TowerHealthMinusTakesBackTheLastLevelAndOffersItAgain()
    {
        // The tower already owns hp+5, hp+10 and hp+15, and 40 points are given so that the Add
        // click can go through.
        string dir = GameRun.PreparedDataDir(d => { d["upgradePoints"] = 40; d["availableArmory"] = 8192; d["unlocks"] = 1 | 8192; d["upgraedes"] = JArray.Parse("[{\"controllerName\":\"player_base\",\"upgradeNameIds\":[\"hp+5\",\"hp+10\",\"hp+15\"]}]"); });
        GameRun run = GameRun.Play("wait 12\nclick _armory\nwait 1\nclick _base\nwait 1\nclick player_tower/_button\nwait 1\nclick _modificatorPrefab(Clone)[0]/Add\nwait 1\nclick _modificatorPrefab(Clone)[0]/Minus\nwait 1\nscreen\nquit\n", dir);

        // Add followed by Minus must restore exactly the three saved levels, neither dropping a
        // saved one nor keeping the new one.
        Assert.Equal(new[] { "hp+5", "hp+10", "hp+15" }, run.Data["upgraedes"].Single(u => (string)u["controllerName"] == "player_base")["upgradeNameIds"].Select(t => (string)t));
        // The trailing newline pins the end of the line, so the Add button must appear without a
        // "(disabled)" suffix and the price must be back at 12.
        Assert.Contains("_modificatorPrefab(Clone)[0]/price: 12\n", Screens(run)[0]);
        Assert.Contains("button _modificatorContainer/_modificatorPrefab(Clone)[0]/Add\n", Screens(run)[0]);
    }

    [Fact]
    public void UpgradingTheSecondRocketEndsTheUpgradeWalkthrough()
    {
        // Three finished levels and an already unlocked freezer rocket let the first Add click on
        // a modifier go straight through.
        string dir = GameRun.PreparedDataDir(d => { d["unlocks"] = 1 | 2; d["upgradePoints"] = 20; d["starsPerLevel"] = Stars(1, 2, 3); });
        GameRun run = GameRun.Play("wait 12\nclick _armory\nwait 1\nclick player_freezer_rocket/_button\nwait 1\nclick _modificatorPrefab(Clone)[0]/Add\nwait 1\nquit\n", dir);

        // The int? cast turns a missing preference into null, which fails the comparison instead
        // of throwing.
        Assert.Equal(1, (int?)run.Prefs["HAS_ACHIEVED_FIRST_UPGRADE"]);
    }

    private const string Cards = "_coinsTab/_coinsContainer/";

    [Fact]
    public void ShopSellsAmmoAndUpgradePointsAndTheStoreAnswersUnpaid()
    {
        string dir = GameRun.PreparedDataDir(d => d["coins"] = 500);
        // Buys a weapon card from the first splitter, switches to the coins tab, buys the gears
        // card, then tries the coins card, which goes to the store.
        GameRun run = GameRun.Play("wait 12\nclick _shop\nwait 1\nclick _cardSpliterPrefab(Clone)[0]/_cardWeaponPrefab(Clone)/iconButton\nwait 1\nclick _coins\nwait 1\n"
            + "click _cardGearsPrefab(Clone)/iconButton\nwait 1\nclick _cardCoinsPrefab(Clone)/iconButton\nwait 1\nquit\n", dir);

        JObject data = run.Data;
        // The 20 for the weapon card and the 150 for the gears card come off the 500. The expected
        // 5 upgrade points and 30 basic rockets come from those two cards.
        Assert.Equal(500 - 20 - 150, (int)data["coins"]);
        Assert.Equal(5, (int)data["upgradePoints"]);
        Assert.Equal(30, Ammo(data, 0));
        // The store is left unpaid here, so the coin pack only logs an unpaid answer.
        Assert.Contains("Store purchase coins_1000: unpaid", run.Log);
    }

    [Fact]
    public void PayingStoreDeliversTheCoinPackAndTheCoinsAnimation()
    {
        string dir = GameRun.PreparedDataDir();
        string paid = null;
        // The before hook switches the store to paying before the game starts. At the "# paid"
        // mark, prefs.json is read straight from disk, before the loss and return of focus that
        // follow the mark.
        GameRun run = GameRun.Play("wait 12\nclick _shop\nwait 1\nclick _coins\nwait 1\nclick _cardCoinsPrefab(Clone)/iconButton\nwait 1\n# paid\nfocus off\nfocus on\nwait 2\nquit\n", dir,
            before: type => type("UnityEngine.Purchasing.UnityPurchasing, UnityEngine").GetMethod("MarkStoreAsPaying").Invoke(null, null),
            onMark: (mark, output) => { paid = System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "prefs.json")); return null; });

        // The purchase flag must be 1 on disk at the mark and 0 by the end, and the 1000-coin pack
        // must be credited.
        Assert.Equal(1, (int)JObject.Parse(paid)["HAS_PURCHASED_COINS"]);
        Assert.Equal(1000, (int)run.Data["coins"]);
        Assert.Equal(0, (int)run.Prefs["HAS_PURCHASED_COINS"]);
    }

    [Fact]
    public void LivesComeBackWithTimeAndTheRefillPopupSellsThem()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Two lives with the last recovery 650 s ago, and 400 coins, which pay for one refill.
        string dir = GameRun.PreparedDataDir(d => { d["lives"] = 2; d["lifeRecoveredAt"] = now - 650; d["coins"] = 400; });
        GameRun run = GameRun.Play("wait 12\nscreen\nclick resources/livesPanel/refill\nwait 1\nclick refillButtonOneLife\nwait 2\nscreen\n", dir);

        string[] screens = Screens(run);
        Assert.Contains("lives 4/5", screens[0]);
        // The pattern accepts 03 or 04 minutes, so time spent before the screen command doesn't
        // break the check.
        Assert.Matches("_lifeRespawnIn: 0[34]:[0-5][0-9]", screens[0]);
        Assert.Contains("lives 5/5", screens[1]);
        // One refill took the lives from 4 to 5 and cost 300 of the 400 coins; the pending life
        // notification must also be cancelled.
        Assert.Equal(100, (int)run.Data["coins"]);
        Assert.Contains("Notification cancelled 20002", run.Log);

        // A hundred coins can't pay for all the lives, so the shop prompt appears and lives stay
        // at 3.
        string poor = GameRun.PreparedDataDir(d => { d["lives"] = 3; d["lifeRecoveredAt"] = now; d["coins"] = 100; });
        run = GameRun.Play("wait 12\nclick resources/livesPanel/refill\nwait 1\nclick refillButtonAllLives\nwait 1\nscreen\n", poor);
        Assert.Contains("[goToShopPopup]", Screens(run)[0]);
        Assert.Equal(3, (int)run.Data["lives"]);

        // Refilling one life 200 s into a recovery must reschedule the life notification, expected
        // 303 s ahead.
        string waiting = GameRun.PreparedDataDir(d => { d["lives"] = 3; d["lifeRecoveredAt"] = now - 200; d["coins"] = 400; });
        run = GameRun.Play("wait 12\nclick resources/livesPanel/refill\nwait 1\nclick refillButtonOneLife\nwait 1\n", waiting);
        Assert.Contains("Notification scheduled 20002 in 303 s", run.Log);
    }

    [Fact]
    public void SupplyCratePaysItsRewardsAndCountsDown()
    {
        // Two finished levels make the supply crate available on the first screen.
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = Stars(1, 2));
        GameRun run = GameRun.Play("wait 12\nscreen\nclick openSupplyButton\nwait 1\nclick box\nwait 3\nscreen\nclick popupBonus/_backButton\nwait 1\nscreen\n", dir);

        string[] screens = Screens(run);
        // The trailing newline requires the button line to end there, with no "(disabled)" suffix.
        Assert.Contains("button openSupplyButton\n", screens[0]);
        Assert.Matches("text coins: \\d+", screens[1]);
        Assert.Contains("text nextSupply: Next supply in 59m", screens[1]);
        Assert.DoesNotContain("[popupBonus]", screens[2]);
        Assert.Contains("button openSupplyButton (disabled)", screens[2]);
        JObject data = run.Data;
        // The crate's rewards vary, so only their ranges are checked: 20–50 coins, 1–3 upgrade
        // points and 25–30 basic rockets.
        Assert.InRange((int)data["coins"], 20, 50);
        Assert.InRange((int)data["upgradePoints"], 1, 3);
        Assert.InRange(Ammo(data, 0), 25, 30);
        // Opening the crate schedules the next-crate notification 3600 s ahead, which matches the
        // 59m countdown.
        Assert.Contains("Notification scheduled 40004 in 3600 s", run.Log);
    }

    [Fact]
    public void NextSupplyCrateCountsDownOnlyOnceOpened()
    {
        // At the mark the hour to the next crate has passed, and the counter finishes as at its last tick.
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = Stars(1, 2));
        Func<string, Type> game = null;
        // At the "# hour" mark, Finish is called on the main window's bonusCounter through the
        // dynamic UI object, in place of the hour passing.
        GameRun run = GameRun.Play("wait 12\nclick openSupplyButton\nwait 1\nclick box\nwait 3\nclick popupBonus/_backButton\nwait 1\n# hour\nclick openSupplyButton\nwait 1\nscreen\nclick box\nwait 3\nscreen\n", dir,
            before: type => game = type, onMark: (mark, output) => { Ui(game).main.bonusCounter.Finish(); return null; });

        string[] screens = Screens(run);
        // The first screen shows the crate before it is reopened, so no countdown may be running
        // yet; the countdown starts only after the box is opened.
        Assert.DoesNotContain("Next supply in", screens[0]);
        Assert.Contains("text nextSupply: Next supply in 59m", screens[1]);
    }

    [Fact]
    public void RanksListRankPopupAndTheNewRankAfterALevel()
    {
        // Levels 2 to 14 at three stars each give 13 × 3 = 39 stars, shown as 39/40, and level 1
        // is left unplayed.
        string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = Stars(Enumerable.Range(2, 13).ToArray()));
        const string Ranks = "wait 12\nclick _ranksButton\nwait 1\nscreen\nclick rankPrefab(Clone)[1]/rankButon\nwait 1\nscreen\nclick rankPopup/_backButton\nwait 1\nclick ranksPopup/_backButton\nwait 1\n";
        // Plays level 1 through its intro screens. At the "# aim" mark, GameRun.Aim gets the
        // victory popup name and 120, and winning must earn the first rank.
        const string Level1 = "click level(Clone)[0]\nwait 2\nclick nextButton\nwait 2\nclick nextButton\nwait 2\nclick popupLevelInfo/_okButton\nwait 6\nscreen\n# aim\nwait 6\nclick victoryPopup/_okButton\nwait 3\nscreen\n";
        GameRun run = GameRun.Play(Ranks + Level1, dir, onMark: GameRun.Aim("[victoryPopup]", 120));

        string[] screens = Screens(run);
        Assert.Contains("[ranksPopup]", screens[0]);
        Assert.Contains("text stars: 39/40", screens[0]);
        Assert.Contains("[rankPopup]", screens[1]);
        // The new-rank popup is checked on the last screen, which is taken after the victory popup
        // closes.
        Assert.Contains("[newRankPopup]", screens[screens.Length - 1]);
        Assert.Equal(1, (int)run.Data["earnedRanks"]);
    }

    [Fact]
    public void NoRankIsEarnedPastTheTopRank()
    {
        // Two ranks are already earned. The instant win from the pause menu ends the level without
        // any aiming.
        string dir = GameRun.PreparedDataDir(d => { d["earnedRanks"] = 2; d["starsPerLevel"] = Stars(2, 3); });
        const string Win = "click _pauseButton\nclick _instaWin\nclick pausePopup/_backButton\nwait 14\nclick victoryPopup/_okButton\nwait 3\n";
        GameRun run = GameRun.Play("wait 12\nclick level(Clone)[0]\nwait 2\nclick nextButton\nwait 2\nclick nextButton\nwait 2\nclick popupLevelInfo/_okButton\nwait 6\n" + Win, dir);

        Assert.Equal(2, (int)run.Data["earnedRanks"]);
        // Winning must not raise earnedRanks past 2, and the log must not contain an
        // ArgumentOutOfRangeException.
        Assert.DoesNotContain("ArgumentOutOfRangeException", run.Log);
    }

    [Fact]
    public void RankPopupRunsTheCloseCallbackItIsGiven()
    {
        string dir = GameRun.PreparedDataDir();
        Func<string, Type> game = null;
        bool closed = false;
        GameRun.Play("wait 12\n# show\nwait 1\nclick rankPopup/_backButton\nwait 1\n", dir, before: type => game = type, onMark: (mark, output) =>
        {
            // The RanksConfig instance is read from the static instance property of its base type;
            // ranks[1] is the rank shown.
            dynamic ranks = game("RanksConfig, Game").BaseType.GetProperty("instance").GetValue(null);
            // The lambda is cast to Action because a lambda can't be an argument of a dynamically
            // bound call. The script's back-button click must then invoke it.
            Ui(game).rankPopup.Show(false, ranks.ranks[1], false, (Action)(() => closed = true), null, null);
            return null;
        });

        Assert.True(closed);
    }

    [Fact]
    public void ProfileStatsAndSettings()
    {
        // Eight shots with four hits must show 50% accuracy.
        string dir = GameRun.PreparedDataDir(d => { d["shots"] = 8; d["hits"] = 4; d["kills"] = 3; d["comboHits"] = 1; d["totalScore"] = 120; });
        // Mutes sound and music, turns off notifications, switches the language to German, clicks
        // openLevels and resetUpgrades, then reopens the profile.
        GameRun run = GameRun.Play("wait 12\nclick _profile\nwait 1\nscreen\nclick profile/_backButton\nwait 1\nclick _settings\nwait 1\nclick muteSound\nclick muteMusic\nclick notifications\nclick de\nclick openLevels\nclick resetUpgrades\nwait 1\nclick settings/_backButton\nwait 1\nclick _profile\nwait 1\nscreen\n", dir);

        string[] screens = Screens(run);
        Assert.Contains("text infoTab/_accuracy: 50%", screens[0]);
        Assert.Contains("text infoTab/_totalscore: 120", screens[0]);
        Assert.Contains("text infoTab/_kills: 3", screens[0]);
        Assert.Contains("text _rankName: Private", screens[0]);
        Assert.Contains("text _rankName: Gefreiter", screens[1]);
        JObject prefs = run.Prefs;
        Assert.Equal(0, (int)prefs["sound_enabled"]);
        Assert.Equal(0, (int)prefs["music_enabled"]);
        Assert.Equal(0, (int)prefs["notifications_enabled"]);
        Assert.Equal("de", (string)prefs["language"]);
        // Turning off notifications cancels all scheduled ones. The last two checks expect 100000
        // coins and 35 starsPerLevel entries after those settings clicks.
        Assert.Contains("Notifications cancelled: all", run.Log);
        Assert.Equal(100000, (int)run.Data["coins"]);
        Assert.Equal(35, run.Data["starsPerLevel"].Count());
    }

    [Fact]
    public void ProgressIsKeptForTheNextRun()
    {
        string dir = GameRun.PreparedDataDir(d => { d["starsPerLevel"] = Stars(1, 2); d["coins"] = 300; d["availableArmory"] = 2; d["facebookToken"] = "token"; });
        // The first run opens the supply crate and unlocks the freezer rocket, then quits so that
        // the progress is saved.
        GameRun.Play("wait 12\nclick openSupplyButton\nwait 1\nclick box\nwait 3\nclick popupBonus/_backButton\nwait 1\nclick _armory\nwait 1\nclick player_freezer_rocket/_button\nwait 1\nclick unlockPopup/_okButton\nwait 2\nquit\n", dir);
        // GameData is stored as a JSON string inside prefs.json, so it is parsed twice.
        JObject saved = JObject.Parse((string)JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "prefs.json")))["GameData"]);

        GameRun run = GameRun.Play("wait 12\nscreen\n", dir);
        string screen = Screens(run)[0];
        // The HUD values carry a space on each side and must equal what the first run saved.
        Assert.Contains("text _coins/_text:  " + (int)saved["coins"] + " ", screen);
        Assert.Contains("text _upgradePoints/_text:  " + (int)saved["upgradePoints"] + " ", screen);
        Assert.Contains("text _basicRocket/_textCounter/_text:  " + Ammo(saved, 0) + " ", screen);
        // The freezer counter must show 5 after the unlock.
        Assert.Contains("text _freezerRocket/_textCounter/_text:  5 ", screen);
        Assert.Contains("stars chapterContainer/level(Clone)[1]: 3", screen);
        Assert.Equal(saved["unlocks"], run.Data["unlocks"]);
        Assert.Equal(saved["lives"], run.Data["lives"]);
        Assert.Equal("token", (string)run.Data["facebookToken"]);
    }

    [Fact]
    public void BackKeyEndsTheRunAndAnalyticsReachTheStandIns()
    {
        string dir = GameRun.PreparedDataDir();
        // Escape ends the run before the screen command, so no screen dump may appear.
        GameRun run = GameRun.Play("wait 12\nclick _shop\nwait 1\nkey Escape\nscreen\n", dir);

        Assert.DoesNotContain("== screen", run.Output);
        Assert.Contains("Application.Quit", run.Log);
        // Opening the shop must send the same window event to all three analytics services.
        Assert.Contains("AppsFlyer.trackRichEvent show_window_UIWindowShop", run.Log);
        Assert.Contains("Analytics.CustomEvent show_window_UIWindowShop", run.Log);
        Assert.Contains("FB.LogAppEvent show_window_UIWindowShop", run.Log);
    }

    [Fact]
    public void OkNoPopupShownTwiceInABattleUnpausesWhenClosed()
    {
        // The back key opens this dialog only on Android; at the mark a second back press shows it again.
        string dir = GameRun.PreparedDataDir();
        Func<string, Type> game = null;
        GameRun run = GameRun.Play("wait 12\nclick level(Clone)[0]\nwait 2\nclick nextButton\nwait 2\nclick nextButton\nwait 2\nclick popupLevelInfo/_okButton\nwait 6\n# back\nscreen\nclick popupOkNo/_noButton\nwait 1\nscreen\n", dir,
            before: type => game = type, onMark: (mark, output) =>
            {
                // Shows the OK/No dialog twice at the "# back" mark, as a repeated back press
                // would. One No click must then close it and resume the battle.
                for (int i = 0; i < 2; i++) Ui(game).popupOkNo.Show("Quit", "Quit the game?", null, null, null, "OK", null);
                return null;
            });

        string[] screens = Screens(run);
        Assert.Contains("(paused)", screens[0]);
        Assert.Contains("[popupOkNo]", screens[0]);
        Assert.DoesNotContain("(paused)", screens[1]);
    }
}
