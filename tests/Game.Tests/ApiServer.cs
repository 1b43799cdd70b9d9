using System;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;

/// <summary>The game server's stand-in on a free loopback port, with the game pointed at it.</summary>
public sealed class ApiServer : IDisposable
{
    private readonly WebApplication _app;

    public ApiServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _app = GameServer.Build(new[] { "--urls", Url, "--Logging:LogLevel:Default=Warning" });
        _app.StartAsync().GetAwaiter().GetResult();
        // A first call readies the server, so the game's first call is answered at once.
        using (var client = new System.Net.Http.HttpClient()) client.GetAsync(Url + "/ara/api").GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("GAME_API_URL", Url);
    }

    public string Url { get; private set; }

    public void Dispose()
    {
        _app.StopAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("GAME_API_URL", null);
    }
}
