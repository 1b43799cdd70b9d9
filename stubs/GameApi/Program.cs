// Stand-in for the game's server (a game's server is not rebuilt). It answers the routes that
// src/API.cs calls, under /ara/, keeping the players (as the GameDataJson the game sends, by
// device id) and the game records in memory, and it checks the Authorization header of the call
// that API.cs signs (the API level check, signed with the public key).
// Start: dotnet run --project stubs/GameApi -- --urls http://127.0.0.1:4354
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class GameServer
{
    public const int ApiLevel = 20;
    private const string PublicKey = "public";
    private const string PublicSecret = "PUBLIC_API_SECRET";

    /// <summary>The players, by device id.</summary>
    public static readonly ConcurrentDictionary<string, JsonObject> Players = new ConcurrentDictionary<string, JsonObject>();

    /// <summary>The game records, in the order they arrived.</summary>
    public static readonly ConcurrentQueue<JsonObject> Records = new ConcurrentQueue<JsonObject>();

    private static int _nextId;

    public static void Main(string[] args)
    {
        Build(args).Run();
    }

    public static WebApplication Build(string[] args)
    {
        WebApplication app = WebApplication.CreateBuilder(args).Build();
        app.MapGet("/ara/api", (HttpRequest request) =>
            IsSigned(request, PublicKey, PublicSecret) ? Results.Json(new { APILevel = ApiLevel }) : Results.Unauthorized());
        app.MapGet("/ara/players/{deviceId}", (string deviceId) => Answer(Find(deviceId)));
        app.MapGet("/ara/players/fb/{facebookId}", (string facebookId) => Answer(FindByFacebookId(facebookId)));
        app.MapPut("/ara/players", (JsonObject body) => Results.Json(Store(body)));
        app.MapPut("/ara/gameRecord", (JsonObject body) =>
        {
            Records.Enqueue(body);
            return Results.Json(body);
        });
        app.MapPost("/ara/players/friends/{deviceId}", (string deviceId) => Friends(deviceId));
        app.MapPatch("/ara/players/{deviceId}/replace/{facebookId}", (string deviceId, string facebookId) => Replace(deviceId, facebookId));
        app.MapPatch("/ara/players/{deviceId}/clear", (string deviceId) => Players.TryRemove(deviceId, out _) ? Results.Ok() : Results.NotFound());
        app.MapPatch("/ara/players/{deviceId}/fb/clear", (string deviceId) => SetFacebookData(deviceId, new JsonObject()) == null ? Results.NotFound() : Results.Ok());
        app.MapPatch("/ara/players/fb/{deviceId}", (string deviceId, JsonObject body) => Answer(SetFacebookData(deviceId, body)));
        return app;
    }

    /// <summary>The signature API.cs makes: HMAC-SHA1 with the secret over the method, the path,
    /// the AuthDate and the Content-Type, each followed by a new line.</summary>
    private static bool IsSigned(HttpRequest request, string key, string secret)
    {
        string authDate = request.Headers["AuthDate"];
        string contentType = request.Headers["Content-Type"];
        if (string.IsNullOrEmpty(authDate)) return false;
        string stringToSign = request.Method + "\n" + request.Path + request.QueryString + "\n" + authDate + "\n" + contentType + "\n";
        using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret)))
        {
            string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
            return request.Headers["Authorization"] == "UNITY " + key + ":" + signature;
        }
    }

    private static IResult Answer(JsonObject player)
    {
        return player == null ? Results.NotFound() : Results.Json(player);
    }

    private static JsonObject Find(string deviceId)
    {
        JsonObject player;
        return Players.TryGetValue(deviceId, out player) ? player : null;
    }

    private static JsonObject FindByFacebookId(string facebookId)
    {
        return Players.Values.FirstOrDefault(p => (string)p["facebookData"]?["id"] == facebookId);
    }

    /// <summary>Keeps the player under its device id; a new player gets the next id, a known one
    /// keeps the id it has.</summary>
    private static JsonObject Store(JsonObject body)
    {
        string deviceId = (string)body["deviceId"];
        JsonObject known = Find(deviceId);
        string id = (string)known?["id"] ?? (string)body["id"];
        if (string.IsNullOrEmpty(id)) id = "player-" + System.Threading.Interlocked.Increment(ref _nextId);
        body["id"] = id;
        Players[deviceId] = body;
        return body;
    }

    private static JsonObject SetFacebookData(string deviceId, JsonObject facebookData)
    {
        JsonObject player = Find(deviceId);
        if (player != null) player["facebookData"] = facebookData;
        return player;
    }

    /// <summary>The player's Facebook friends who play too.</summary>
    private static IResult Friends(string deviceId)
    {
        JsonObject player = Find(deviceId);
        if (player == null) return Results.NotFound();
        IEnumerable<string> ids = (player["facebookData"]?["friends"]?["data"] as JsonArray ?? new JsonArray())
            .Select(f => (string)f?["id"]);
        var friends = new JsonArray(ids.Select(FindByFacebookId).Where(p => p != null).Select(p => (JsonNode)p.DeepClone()).ToArray());
        return Results.Json(new JsonObject { ["friends"] = friends });
    }

    /// <summary>The player linked to the Facebook id moves to this device.</summary>
    private static IResult Replace(string deviceId, string facebookId)
    {
        JsonObject player = FindByFacebookId(facebookId);
        if (player == null) return Results.NotFound();
        Players.TryRemove((string)player["deviceId"], out _);
        player["deviceId"] = deviceId;
        Players[deviceId] = player;
        return Results.Json(player);
    }
}
