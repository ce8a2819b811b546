using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using GameServer;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One player's game as the host runs it, against its own stand-in server on a free port.</summary>
public sealed class Session : IDisposable
{
    public const int ActionTime = 4000;
    WebApplication server;
    public readonly StringWriter Output = new StringWriter();
    public readonly string Address;
    readonly string prefs = Path.GetTempFileName();

    public Session(bool withServer = true)
    {
        if (withServer) {
            server = Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--actionTime", ActionTime.ToString(), "--Logging:LogLevel:Default=Warning" });
            server.StartAsync().Wait();
            Address = new Uri(server.Urls.First()).Authority;
        } else {
            var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            Address = free.LocalEndpoint.ToString();
            free.Stop();
        }
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        File.WriteAllText(prefs, "{}");
        Console.SetOut(TextWriter.Synchronized(Output));
        Console.SetError(Console.Out);
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Utils.API_IP_PORT = Address;
        Host.RegisterScenes();
        Restart();
    }

    public State State => (State)server.Services.GetService(typeof(State));
    public static MainModel Model => MainModel.GetMainModelInstance();
    public static PlayerModel.PlayerPOJO Player => Model.playerModel.GetPlayerData();

    /// <summary>Starts the program again from its first scene, with what PlayerPrefs kept.</summary>
    public void Restart()
    {
        EndThreads();
        typeof(MainModel).GetField("_this", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Engine.Start("init");
    }

    public void StopServer() => server.StopAsync(new CancellationToken(true)).Wait();

    /// <summary>Runs frames until the condition holds, then one more, as a user waits for a scene to start.</summary>
    public static bool Until(Func<bool> condition, double seconds = 15)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition()) {
            if (DateTime.Now > end || !Engine.Running) return false;
            Engine.Frame();
        }
        Engine.Frame();
        return true;
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command);
    }

    public static string Look() => Host.Look();

    public static bool Shows(string text) => Look().Split(Environment.NewLine).Contains(text);

    public static bool InScene(string root) => Engine.Objects.Any(go => go.name == root && go.transform.parent == null && go.GetComponent<Canvas>() != null);

    public void SignUp(string name = "Alice")
    {
        Assert.True(Until(() => InScene("hello")));
        Do("click play", "type " + name, "click confirm");
        Assert.True(Until(() => InScene("menu") && Player.lifes > 0));
    }

    /// <summary>Finds a game from the menu and waits in its lobby until the socket is open.</summary>
    public static void ToLobby()
    {
        Do("click start");
        Assert.True(Until(() => Model.myWebSocket?.players?.Any(p => p.playerid == Player._id) == true));
    }

    /// <summary>Types a word on the keyboard after its start letter, then confirms it.</summary>
    public static void Say(string word) => Do("click " + string.Join(" ", word.Skip(1)), "click ok");

    /// <summary>A word of the game's dictionary that begins with the letter and whose last letter begins another word.</summary>
    public string Word(string letter)
    {
        string[] words = State.Dictionaries[Model.gameModel.GetGame().lang == 0 ? State.En : State.Ru];
        return words.First(w => w.StartsWith(letter) && w.Length > 2 && words.Any(n => n != w && n.StartsWith(w[^1])) && !State.Games.Values.Any(g => g.used.Contains(w)));
    }

    /// <summary>The admin starts the game once the lobby is ready, and waits for the keyboard.</summary>
    public static void StartGame(Func<bool> lobbyReady)
    {
        Assert.True(Until(lobbyReady));
        Do("click start");
        Assert.True(Until(() => InScene("game") && Model.myWebSocket?.startLetter != null && Look().Contains("[ok]")));
    }

    static void EndThreads()
    {
        foreach (MyWebSocket socket in Engine.Objects.Select(go => go.GetComponent<MyWebSocket>()).Where(s => s != null))
            socket.wsIsOn = false;
    }

    public void Dispose()
    {
        EndThreads();
        Engine.Start("init");
        server?.DisposeAsync().AsTask().Wait();
        File.Delete(prefs);
    }
}

/// <summary>A second player that speaks the server's protocol itself.</summary>
public sealed class Peer : IDisposable
{
    static readonly HttpClient http = new HttpClient();
    readonly ClientWebSocket socket = new ClientWebSocket();
    public readonly string Id;

    public Peer(Session game, string name, int lang = 0)
    {
        string address = "http://" + game.Address;
        JsonElement player = Post(address + "/player/signup?fname=" + name).GetProperty("player");
        Id = player.GetProperty("_id").GetString();
        string auth = "_id=" + Id + "&token=" + player.GetProperty("token").GetString();
        string gameId = Post(address + "/game/find?lang=" + lang + "&wintype=0&" + auth).GetProperty("game").GetProperty("_id").GetString();
        socket.ConnectAsync(new Uri("ws://" + game.Address + "/" + gameId + "/" + Id), CancellationToken.None).Wait();
    }

    static JsonElement Post(string url) =>
        JsonDocument.Parse(http.PostAsync(url, null).Result.Content.ReadAsStringAsync().Result).RootElement;

    public void Send(string json) =>
        socket.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, CancellationToken.None).Wait();

    public void Dispose() => socket.Dispose();
}
