// Stand-in for the word game's server: dictionaries, players, lifes and games over REST, and the
// match itself over a WebSocket, all in memory. `--actionTime MS` (or the environment variable
// actionTime) sets the time a turn allows; 30000 unless set.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;

namespace GameServer;

public static class Server
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        var state = new State(builder.Configuration.GetValue("actionTime", 30000));
        builder.Services.AddSingleton(state);
        WebApplication app = builder.Build();
        app.UseWebSockets();
        app.MapGet("/dictionary/{lang}", (string lang) =>
            state.Dictionaries.ContainsKey(lang) ? Results.Text(state.Line(lang) + "\nlang:" + lang) : Results.NotFound());
        app.MapGet("/dictionaries/hash", () => Reply(new { h = state.Hash(State.En) + " " + state.Hash(State.Ru) }));
        app.MapPost("/player/signup", (string fname) => Reply(new { success = true, player = state.SignUp(fname) }));
        app.MapGet("/player/auth", (string _id, string token) => {
            Player player = state.Auth(_id, token);
            return Reply(player == null ? new { success = false } : new { success = true, player });
        });
        app.MapPost("/game/find", (string _id, string token, int lang, int wintype) => {
            Game game = state.FindGame(state.Auth(_id, token), lang, wintype);
            return Reply(game == null ? new { success = false } : new { success = true, game = game.Info() });
        });
        app.MapPost("/player/addlife", (string _id, string token, int way) => {
            Player player = state.Auth(_id, token);
            bool success = player != null && state.AddLife(player, way);
            return Reply(new { success, updated_lifes = player?.lifes ?? 0 });
        });
        app.Map("/{gameId}/{playerId}", async (HttpContext context, string gameId, string playerId) => {
            if (!context.WebSockets.IsWebSocketRequest) return Results.BadRequest();
            await state.Play(gameId, playerId, await context.WebSockets.AcceptWebSocketAsync());
            return Results.Empty;
        });
        return app;
    }

    internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

    static IResult Reply(object body) => Results.Text(JsonSerializer.Serialize(body, Json), "application/json");
}
