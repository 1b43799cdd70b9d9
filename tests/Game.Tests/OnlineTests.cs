/*
 * Runs the game against a local game server whose lifetime an ApiServer scope controls. Each test
 * checks what the server stored: GameServer.Players, keyed by the device id that the game writes
 * into its data directory, and GameServer.Records. Some tests dispose of the server at a script
 * mark to exercise the offline paths. One test serves a mismatched API level from its own minimal
 * web app, reached through the GAME_API_URL environment variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The online jobs against the game server's stand-in, each checked by what the server
/// recorded.</summary>
public class OnlineTests
{
    private static string DeviceId(string dataDir)
    {
        // The game writes its device id to a file in the data directory. Trimming drops any
        // surrounding whitespace so that the id matches the server's keys.
        return File.ReadAllText(Path.Combine(dataDir, "device-id")).Trim();
    }

    [Fact]
    public void BootOnlineSavesProgressAndTheIdComesBack()
    {
        using (new ApiServer())
        {
            // No directory is passed in, so the device id is later read through run.DataDir.
            GameRun run = GameRun.Play("wait 12\nscreen\n");

            JsonObject player = GameServer.Players[DeviceId(run.DataDir)];
            // The server assigns an id with the "player-" prefix, and the game must have saved
            // that same id in its data.
            Assert.StartsWith("player-", (string)player["id"]);
            Assert.Equal((string)player["id"], (string)run.Data["id"]);
        }
    }

    [Fact]
    public void VoidCallbacksOfARequestCallRunOncePerResponse()
    {
        int runs = 0;
        // Two void callbacks are chained on one request call. The private Callback field is
        // fetched by reflection and invoked once with a null response.
        var call = new RequestCall<GameData>(null).AddCallback(() => runs++).AddCallback(() => runs++);
        ((RequestDelegate<GameData>)call.GetType().GetField("Callback", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(call))(null);
        // Each void callback must run exactly once, which gives 2.
        Assert.Equal(2, runs);
    }

    [Fact]
    public void PurchaseIsSavedAndItsRecordUploaded()
    {
        using (new ApiServer())
        {
            string dir = GameRun.PreparedDataDir(d => { d["coins"] = 500; d["availableArmory"] = 2; });
            GameRun run = GameRun.Play("wait 12\nclick _armory\nwait 1\nclick player_freezer_rocket/_button\nwait 1\nclick unlockPopup/_okButton\nwait 2\n", dir);

            JsonObject player = GameServer.Players[DeviceId(dir)];
            // The server copy must match the local result: unlocks 3 and coins 400, meaning 100 of
            // the 500 coins were spent.
            Assert.Equal(3, (int)player["unlocks"]);
            Assert.Equal(400, (int)player["coins"]);
            // The purchase must also upload a record tagged with this device and the unlock
            // action.
            Assert.Contains(GameServer.Records, r => (string)r["deviceId"] == DeviceId(dir) && (string)r["action"] == "unlock_player_freezer_rocket");
        }
    }

    [Fact]
    public void RecordsAreKeptWhileTheServerIsDownAndUploadedLater()
    {
        const string Unlock = "click _armory\nwait 1\nclick player_freezer_rocket/_button\nwait 1\nclick unlockPopup/_okButton\nwait 2\n";
        var server = new ApiServer();
        string dir = GameRun.PreparedDataDir(d => { d["coins"] = 500; d["availableArmory"] = 2; });
        // The server is disposed of at the "# server down" mark, after boot and before the unlock,
        // so the unlock record can't be sent.
        GameRun run = GameRun.Play("wait 12\n# server down\n" + Unlock + "quit\n", dir, onMark: (mark, output) => { server.Dispose(); return null; });

        string device = DeviceId(dir);
        Func<JsonObject, bool> unlockRecord = r => (string)r["deviceId"] == device && (string)r["action"] == "unlock_player_freezer_rocket";
        Assert.DoesNotContain(GameServer.Records, r => unlockRecord(r));
        // The unsent record must be kept in the records_location preference.
        Assert.Contains("unlock_player_freezer_rocket", (string)run.Prefs["records_location"]);

        using (new ApiServer())
        {
            // A second boot with a fresh server must upload the kept record and remove it from the
            // preference.
            run = GameRun.Play("wait 12\nquit\n", dir);
        }
        Assert.Contains(GameServer.Records, r => unlockRecord(r));
        Assert.DoesNotContain("unlock_player_freezer_rocket", (string)run.Prefs["records_location"]);
    }

    [Fact]
    public void FacebookLoginAndLogoutLinkAndClearTheProfile()
    {
        using (new ApiServer())
        {
            string dir = GameRun.PreparedDataDir();
            string linked = null;
            // At the "# linked" mark, between login and logout, the Facebook id stored on the
            // server is captured.
            GameRun run = GameRun.Play("wait 12\nclick _profile\nwait 1\nclick _facebookLoginButton\nwait 2\nscreen\n# linked\nclick _facebookLogoutButton\nwait 2\nscreen\n", dir,
                onMark: (mark, output) => { linked = (string)GameServer.Players[DeviceId(dir)]["facebookData"]["id"]; return null; });

            Assert.Equal("1000001", linked);
            // The split keeps the boot output, so index 1 is the first screen and index 2 the
            // second.
            string[] screens = run.Output.Split("== screen");
            Assert.Contains("button _facebookLogoutButton", screens[1]);
            Assert.Contains("button _facebookLoginButton", screens[2]);
            // After logout the server holds no Facebook id; the ?. also covers facebookData being
            // absent.
            Assert.Null((string)GameServer.Players[DeviceId(dir)]["facebookData"]?["id"]);
        }
    }

    [Fact]
    public void AfterAnApiLevelMismatchAFacebookLoginPlaysOnOffline()
    {
        string dir = GameRun.PreparedDataDir();
        // Port 0 lets the system pick a free port, and the bound address is read from app.Urls
        // once the app has started.
        WebApplication app = WebApplication.CreateBuilder(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" }).Build();
        // Reports an API level one above the game's, so the game's level check fails.
        app.MapGet("/ara/api", () => Results.Json(new { APILevel = GameServer.ApiLevel + 1 }));
        app.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("GAME_API_URL", app.Urls.First());
        try
        {
            GameRun run = GameRun.Play("wait 12\nclick _profile\nwait 1\nclick _facebookLoginButton\nwait 2\nscreen\n", dir);

            Assert.Contains("API Level does not allowed", run.Log);
            // The login must still complete and show the logout button, with the game playing on
            // offline.
            Assert.Contains("button _facebookLogoutButton", run.Output);
        }
        finally
        {
            app.StopAsync().GetAwaiter().GetResult();
            // Clearing the variable keeps later runs from pointing at the stopped app.
            Environment.SetEnvironmentVariable("GAME_API_URL", null);
        }
    }

    [Fact]
    public void FacebookLogoutWithTheServerDownShowsTheLoginButton()
    {
        var server = new ApiServer();
        string dir = GameRun.PreparedDataDir();
        // The server goes down after login, so the logout request fails.
        GameRun run = GameRun.Play("wait 12\nclick _profile\nwait 1\nclick _facebookLoginButton\nwait 2\n# server down\nclick _facebookLogoutButton\nwait 2\nscreen\n", dir,
            onMark: (mark, output) => { server.Dispose(); return null; });

        // Despite the failed request, the profile must fall back to the login button.
        Assert.Contains("button _facebookLoginButton", GameRun.LastScreen(run.Output));
        Assert.Contains("Request failed", run.Log);
    }

    [Fact]
    public void RankUpAfterAFacebookLoginShowsTheNewRank()
    {
        using (new ApiServer())
        {
            // Thirteen levels at three stars each, so that winning level 1 after a Facebook login
            // earns the first rank.
            string dir = GameRun.PreparedDataDir(d => d["starsPerLevel"] = new JArray(Enumerable.Range(2, 13).Select(i => new JObject { ["levelNumber"] = i, ["stars"] = 3 })));
            GameRun run = GameRun.Play("wait 12\nclick _profile\nwait 1\nclick _facebookLoginButton\nwait 2\nclick profile/_backButton\nwait 1\n"
                + "click level(Clone)[0]\nwait 2\nclick nextButton\nwait 2\nclick nextButton\nwait 2\nclick popupLevelInfo/_okButton\nwait 6\nscreen\n# aim\nwait 6\nclick victoryPopup/_okButton\nwait 3\nscreen\n",
                dir, onMark: GameRun.Aim("[victoryPopup]", 120));

            Assert.Contains("[newRankPopup]", GameRun.LastScreen(run.Output));
            Assert.Equal(1, (int)run.Data["earnedRanks"]);
        }
    }

    [Fact]
    public void WithoutServerTheBootFallsBackToOffline()
    {
        // No ApiServer is started, so the boot has no server to reach.
        string dir = GameRun.PreparedDataDir(d => { d["coins"] = 500; d["availableArmory"] = 2; });
        GameRun run = GameRun.Play("wait 12\nscreen\nclick _armory\nwait 1\nclick player_freezer_rocket/_button\nwait 1\nclick unlockPopup/_okButton\nwait 2\nquit\n", dir);

        Assert.Contains("[main]", run.Output);
        // Offline, the save has no server id, the unlock still costs 100 coins, and
        // records_location must end as an empty list.
        Assert.Null((string)run.Data["id"]);
        Assert.Equal(400, (int)run.Data["coins"]);
        Assert.Equal("[]", (string)run.Prefs["records_location"]);
    }
}
