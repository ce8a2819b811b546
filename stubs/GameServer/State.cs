// Stand-in for the word game's server: what it keeps (players, games) and the rules of a match.
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GameServer;

public class Player
{
    public string _id, token, fname, lname = "", photourl;
    public int lifes = 3, lifesMax = 3;
    public double fruits = 10, jamrate;
    public float timerRefillLifes = 1200;
}

public class Member
{
    public string playerid, fname, lname, photourl;
    internal WebSocket socket;
    internal int score;
}

public class Game
{
    public const int MaxPlayers = 4;
    public string _id = Guid.NewGuid().ToString("N"), adminid, createdat = DateTime.UtcNow.ToString("o");
    public int lang, wintype;
    public readonly List<Member> members = new List<Member>();
    public readonly HashSet<string> used = new HashSet<string>();
    public string letter;
    public bool started, finished;

    public object Info() => new { _id, lang, wintype, adminid, createdat, port = 0 };
}

public class State
{
    public const string En = "en", Ru = "ru";
    public const int LifePriceFruits = 5;
    public readonly Dictionary<string, string[]> Dictionaries;
    public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
    public readonly Dictionary<string, Game> Games = new Dictionary<string, Game>();
    readonly int actionTime;
    int bots;

    public State(int actionTime)
    {
        this.actionTime = actionTime;
        Dictionaries = new[] { En, Ru }.ToDictionary(l => l, l =>
            File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "words." + l + ".txt")).Where(w => w.Length > 0).ToArray());
    }

    public string Line(string lang) => "," + string.Join(",", Dictionaries[lang]) + ",";

    public string Hash(string lang) => Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(Line(lang))));

    public Player SignUp(string fname)
    {
        lock (this) {
            var player = new Player { _id = Guid.NewGuid().ToString("N"), token = Guid.NewGuid().ToString("N"), fname = fname, photourl = "pic" + Players.Count % 4 };
            Players[player._id] = player;
            return player;
        }
    }

    public Player Auth(string id, string token)
    {
        lock (this) return id != null && Players.TryGetValue(id, out Player p) && p.token == token ? p : null;
    }

    /// <summary>An open game of the language with room, else a new one run by the player; takes a life.</summary>
    public Game FindGame(Player player, int lang, int wintype)
    {
        lock (this) {
            if (player == null || player.lifes <= 0) return null;
            player.lifes--;
            Game game = Games.Values.FirstOrDefault(g => g.lang == lang && !g.started && g.members.Count < Game.MaxPlayers)
                ?? new Game { lang = lang, wintype = wintype, adminid = player._id };
            Games[game._id] = game;
            return game;
        }
    }

    /// <summary>Way 0 buys one life for fruits; way 2, the watched ad, fills the lifes.</summary>
    public bool AddLife(Player player, int way)
    {
        lock (this) {
            if (way == 0 && player.fruits >= LifePriceFruits) {
                player.fruits -= LifePriceFruits;
                player.lifes++;
                return true;
            }
            if (way == 2) player.lifes = player.lifesMax;
            return way == 2;
        }
    }

    public async Task Play(string gameId, string playerId, WebSocket socket)
    {
        Game game;
        Member me;
        lock (this) {
            if (!Games.TryGetValue(gameId, out game) || !Players.TryGetValue(playerId, out Player player) || game.started
                || game.members.Count >= Game.MaxPlayers)
                return;
            me = new Member { playerid = player._id, fname = player.fname, lname = player.lname, photourl = player.photourl, socket = socket };
            game.members.Add(me);
            Send(me, new { action = 51, success = true, playerslist = game.members });
            SendAll(game, Joined(me));
        }
        var buffer = new byte[4096];
        var message = new MemoryStream();
        try {
            while (true) {
                WebSocketReceiveResult part = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (part.MessageType == WebSocketMessageType.Close) {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                    break;
                }
                message.Write(buffer, 0, part.Count);
                if (!part.EndOfMessage) continue;
                using (JsonDocument request = JsonDocument.Parse(message.ToArray())) {
                    lock (this) Act(game, me, request.RootElement);
                }
                message.SetLength(0);
            }
        } catch (WebSocketException) {
        } finally {
            lock (this) Leave(game, me);
        }
    }

    void Act(Game game, Member me, JsonElement request)
    {
        switch (request.GetProperty("action").GetInt32()) {
        case 301:
            if (me.playerid == game.adminid && !game.started && game.members.Count < Game.MaxPlayers) {
                int n = ++bots;
                var bot = new Member { playerid = "bot" + n, fname = "Bot " + n, lname = "", photourl = "pic" + n % 4 };
                game.members.Add(bot);
                SendAll(game, Joined(bot));
            }
            break;
        case 10:
            if (me.playerid == game.adminid && !game.started) {
                if (game.members.Count < 2) {
                    Send(me, new { action = 10, success = false });
                    break;
                }
                game.started = true;
                string[] words = Dictionaries[Language(game)];
                game.letter = words[Random.Shared.Next(words.Length)].Substring(0, 1);
                SendAll(game, new { action = 10, success = true, startLetter = game.letter, time = Now(), actionTime });
            }
            break;
        case 101:
            string word = request.GetProperty("wordid").GetString() ?? "";
            if (!Say(game, me, word))
                Send(me, new { action = 201, success = false, wordid = word });
            else if (me.socket != null)
                _ = BotAnswer(game, game.used.Count);
            break;
        case 250:
            Player player = Players[me.playerid];
            bool paid = player.fruits >= 1;
            if (paid) player.fruits--;
            Send(me, new { action = 250, success = paid, timeB = paid ? request.GetProperty("timeB").GetInt32() * 1000 : 0 });
            break;
        case 202:
            End(game, me);
            break;
        }
    }

    /// <summary>A word of the game's language, beginning with the current letter and not used before.</summary>
    bool Say(Game game, Member who, string word)
    {
        if (!game.started || game.finished || !word.StartsWith(game.letter, StringComparison.Ordinal)
            || !Dictionaries[Language(game)].Contains(word) || !game.used.Add(word))
            return false;
        who.score++;
        game.letter = word.Substring(word.Length - 1);
        SendAll(game, new { action = 201, success = true, playerid = who.playerid, wordid = word, startLetter = game.letter, time = Now() });
        return true;
    }

    /// <summary>About a second after a player's word, unless another word came first, a bot answers or loses.</summary>
    async Task BotAnswer(Game game, int wordsSaid)
    {
        await Task.Delay(1000);
        lock (this) {
            Member bot = game.members.FirstOrDefault(m => m.socket == null);
            if (bot == null || game.finished || game.used.Count != wordsSaid) return;
            string word = Dictionaries[Language(game)].FirstOrDefault(w => w.StartsWith(game.letter, StringComparison.Ordinal) && !game.used.Contains(w));
            if (word == null) End(game, bot);
            else Say(game, bot, word);
        }
    }

    /// <summary>The loser gets 202, the others 203; each player's words are its score and, for a winner, its fruits.</summary>
    void End(Game game, Member loser)
    {
        if (!game.started || game.finished) return;
        game.finished = true;
        Games.Remove(game._id);
        foreach (Member m in game.members.Where(m => m.socket != null)) {
            int fruits = m == loser ? 0 : m.score;
            Player player = Players[m.playerid];
            player.jamrate += m.score;
            player.fruits += fruits;
            Send(m, new { action = m == loser ? 202 : 203, success = true, playerid = loser.playerid, score = m.score, fruits });
        }
    }

    void Leave(Game game, Member me)
    {
        game.members.Remove(me);
        if (game.finished) return;
        if (!game.members.Any(m => m.socket != null)) {
            Games.Remove(game._id);
            return;
        }
        if (game.adminid == me.playerid) game.adminid = game.members.First(m => m.socket != null).playerid;
        SendAll(game, new { action = 204, success = true, playerid = me.playerid, game.adminid, actionTime });
    }

    static object Joined(Member m) => new { action = 50, success = true, m.playerid, m.fname, m.lname, m.photourl };

    static string Now() => DateTime.Now.ToString("o");

    static string Language(Game game) => game.lang == 0 ? En : Ru;

    void SendAll(Game game, object message)
    {
        foreach (Member m in game.members.ToArray()) Send(m, message);
    }

    static void Send(Member m, object message)
    {
        if (m.socket == null) return;
        try {
            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(message, Server.Json);
            m.socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
        } catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException) {
        }
    }
}
