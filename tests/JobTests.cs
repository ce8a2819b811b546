using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using UnityEngine;
using Xunit;
using static Session;

/// <summary>One test a job, through the host's scenes and frames against the stand-in server.</summary>
public class JobTests
{
    /// <summary>
    /// Expected screen texts come from the English translation, so these checks rely on the session
    /// showing English.
    /// </summary>
    static readonly Translation En = new TranslationEn();

    /// <summary>
    /// This is the server's record of the local player, keyed by the client's Player._id. Editing
    /// it changes what the server answers next, not what the client already holds.
    /// </summary>
    static GameServer.Player Stored(Session s) => s.State.Players[Player._id];

    /// <summary>A new player whose lifes the server has taken, back on the menu after a restart.</summary>
    static void OnTheMenuWithoutLifes(Session s)
    {
        s.SignUp();
        Stored(s).lifes = 0;
        // Zeroing lifes on the server alone leaves the client's copy stale; the restart makes the
        // client read the record again, and the wait holds until Player.lifes is also 0.
        s.Restart();
        Assert.True(Until(() => InScene("menu") && Player.lifes == 0));
    }

    [Fact]
    public void StartUp_LoadsDictionariesOnce_ThenChecksTheirHash()
    {
        using var s = new Session();
        s.SignUp();
        // Sign-up must store the Russian dictionary exactly as the server serves it, and the
        // restart then has to reach the menu with that copy already in prefs.
        Assert.Equal(s.State.Line(GameServer.State.Ru), PlayerPrefs.GetString("key prefs dictionary1"));
        s.Restart();
        Assert.True(Until(() => InScene("menu")));
    }

    [Fact]
    public void StartUp_WithTheServerDown_ShowsTheError()
    {
        using var s = new Session(withServer: false);
        // Without a server, startup has to end on the no-internet text instead of a scene.
        Assert.True(Until(() => Shows(En.HTTP_ERROR_INTERNET_UNAVAILABLE)));
    }

    [Fact]
    public void Registration_RefusesAShortName_ThenReachesTheMenuWithTheServersData()
    {
        using var s = new Session();
        Assert.True(Until(() => InScene("hello")));
        Do("click play", "type Bob", "click confirm");
        // "Bob" (3 letters) is refused and "Alice" (5) is accepted, so the length limit falls
        // between them.
        Assert.True(Until(() => Shows(En.VALIDATE_NAME_LENGTH)));
        Do("type Alice", "click confirm");
        // These are the starting values that later tests build on: 3 lifes, shown as Full, and 10
        // fruits.
        Assert.True(Until(() => InScene("menu") && Shows("3") && Shows("10") && Shows("Full")));
        Assert.Equal("Alice", Stored(s).fname);
        Assert.Contains(Stored(s).token, PlayerPrefs.GetString("key pref player"));
    }

    [Fact]
    public void Menu_ChoosesTheLanguage_AndRunsTheLifeTimer()
    {
        using var s = new Session();
        s.SignUp();
        Do("click ru");
        Assert.True(Shows("✓ ru") && !Shows("✓ en"));
        ToLobby();
        // The game the server created records language 1 for the Russian choice.
        Assert.Equal(1, s.State.Games.Values.Single().lang);
        Do("click back", "click confirm");
        // After back and confirm the menu shows 2, one life below the starting 3, and because
        // lifes are no longer full a mm:ss timer line appears.
        Assert.True(Until(() => InScene("menu") && Shows("2")));
        Assert.Contains(Look().Split(Environment.NewLine), line => Regex.IsMatch(line, @"^\d\d:\d\d$"));
        Player.lifes = 1;
        // A refill time of 1 makes the refill fall due almost at once. Lifes go from 1 to 2, the
        // timer restarts at 19:59, and a second refill reaches 3 and shows Full.
        Player.timerRefillLifes = 1;
        Assert.True(Until(() => Player.lifes == 2));
        Assert.True(Shows("19:59"));
        Player.timerRefillLifes = 1;
        Assert.True(Until(() => Shows("Full") && Player.lifes == 3));
    }

    [Fact]
    public void FindGame_ReachesTheLobby_WithoutLifesOpensTheLifeCanvas()
    {
        using var s = new Session();
        s.SignUp();
        ToLobby();
        // In the lobby a player's line is the name followed by one space; later checks such as
        // Shows("Bob ") rely on that form.
        Assert.Single(Look().Split(Environment.NewLine), line => line == "Alice ");
        Stored(s).lifes = 0;
        Do("click back", "click confirm");
        Assert.True(Until(() => InScene("menu") && Player.lifes == 0));
        Do("click start");
        // With no lifes, start leaves the scene unchanged and only opens the life canvas with its
        // text.
        Assert.True(Shows(En.NO_LIFES_LEFT));
        Assert.True(InScene("menu"));
    }

    [Fact]
    public void BuyLifeForFruits_PlaysOn_AndTooFewFruitsAreRefused()
    {
        using var s = new Session();
        OnTheMenuWithoutLifes(s);
        Do("click start", "click fruits");
        Assert.True(Until(() => InScene("lobby")));
        // Buying one life takes its price from the starting 10 fruits.
        Assert.Equal(10 - GameServer.State.LifePriceFruits, Stored(s).fruits);
        // One fruit short of the price is the smallest amount that reaches the refusal branch.
        Stored(s).fruits = GameServer.State.LifePriceFruits - 1;
        Do("click back", "click confirm");
        Assert.True(Until(() => InScene("menu") && Player.lifes == 0));
        Do("click start", "click fruits");
        Assert.True(Until(() => Shows(En.BUY_LIFE_NEED_FRUITS)));
        Assert.Equal(0, Stored(s).lifes);
    }

    [Fact]
    public void WatchingTheAd_FillsTheLifes()
    {
        using var s = new Session();
        OnTheMenuWithoutLifes(s);
        Do("click start", "click ad");
        Assert.True(Until(() => InScene("lobby")));
        // The ad fills lifes to lifesMax, and one is already spent by the time the lobby is
        // reached.
        Assert.Equal(Stored(s).lifesMax - 1, Stored(s).lifes);
    }

    [Fact]
    public void Lobby_ListsPlayers_DropsALeaver_AddsBots_AndTheAdminStarts()
    {
        using var s = new Session();
        s.SignUp();
        ToLobby();
        using (new Peer(s, "Bob"))
            Assert.True(Until(() => Shows("Bob ")));
        Assert.True(Until(() => !Shows("Bob ")));
        Assert.True(Until(() => Shows("Bot 1 ")));
        Do("click start");
        Assert.True(Until(() => InScene("game")));
    }

    [Fact]
    public void Lobby_BackNeedsConfirm_AndASocketErrorReturnsToTheMenu()
    {
        using var s = new Session();
        s.SignUp();
        ToLobby();
        Do("click back");
        Assert.True(Shows(En.ARE_YOU_SURE));
        Do("click cancel");
        Assert.False(Shows(En.ARE_YOU_SURE));
        Do("click back", "click confirm");
        Assert.True(Until(() => InScene("menu")));
        ToLobby();
        // The reference is kept because after the socket error Model.myWebSocket is cleared, and
        // the old socket still has to report it is off.
        MyWebSocket socket = Model.myWebSocket;
        s.StopServer();
        Assert.True(Until(() => InScene("menu")));
        Assert.Null(Model.myWebSocket);
        Assert.False(socket.wsIsOn);
    }

    [Fact]
    public void Words_CheckedTyped_ThenTheBotAnswers_AndTheTimerRuns()
    {
        using var s = new Session();
        s.SignUp();
        ToLobby();
        StartGame(() => Shows("Bot 1 "));
        string letter = Model.myWebSocket.startLetter;
        // "q q" is not a valid word, so the start letter stays shown and the word is refused with
        // a shake, which the iTween stub prints.
        Do("click q q", "click ok");
        Assert.True(Shows(letter));
        Assert.Contains("shake", s.Output.ToString());
        Do("click x", "click delete delete");
        Assert.True(Shows(letter));
        string word = s.Word(letter);
        Say(word);
        // While the bot's turn runs, the ok button is missing from the screen. It comes back after
        // the bot answers, and the server then holds 2 used words, one from each side.
        Assert.True(Until(() => Shows(word) && !Look().Contains("[ok]")));
        Assert.True(Until(() => Look().Contains("[ok]")));
        Assert.Equal(2, s.State.Games.Values.Single().used.Count);
        // The time panel's thread is stopped so the next round does not race it; that round brings
        // the used words to 4.
        Engine.Objects.Select(go => go.GetComponent<TimePanelController>()).First(c => c != null).StopThread();
        Say(s.Word(Model.myWebSocket.startLetter));
        Assert.True(Until(() => s.State.Games.Values.Single().used.Count == 4 && Look().Contains("[ok]")));
        // ActionTime is in milliseconds; the wait holds until the timer shows two seconds less
        // than a full turn.
        Assert.True(Until(() => Shows((ActionTime / 1000 - 2).ToString())));
    }

    [Fact]
    public void TimeBonus_CostsAFruit()
    {
        using var s = new Session();
        s.SignUp();
        ToLobby();
        StartGame(() => Shows("Bot 1 "));
        Do("click time");
        // The time bonus takes one of the starting 10 fruits, and both screen and server show 9.
        Assert.True(Until(() => Shows("9")));
        Assert.Equal(9, Stored(s).fruits);
    }

    [Fact]
    public void LosingOnTime_ShowsTheResult_ThenPlayAgain()
    {
        using var s = new Session();
        s.SignUp();
        ToLobby();
        using var peer = new Peer(s, "Bob");
        StartGame(() => Shows("Bob "));
        peer.Send("{\"action\":101,\"wordid\":\"" + s.Word(Model.myWebSocket.startLetter) + "\"}");
        Assert.True(Until(() => Look().Contains("[again] " + En.PLAY_AGAIN)));
        Assert.Contains("sound: game lost", s.Output.ToString());
        Do("click again");
        Assert.True(Until(() => InScene("menu")));
    }

    [Fact]
    public void Winning_ShowsScoreAndFruits_ShareAndRateOpenTheStore()
    {
        using var s = new Session();
        s.SignUp();
        ToLobby();
        using var peer = new Peer(s, "Bob");
        StartGame(() => Shows("Bob "));
        string word = s.Word(Model.myWebSocket.startLetter);
        Say(word);
        Assert.True(Until(() => Shows(word)));
        peer.Send("{\"action\":202}");
        Assert.True(Until(() => Look().Contains("[again] " + En.PLAY_AGAIN)));
        Assert.Contains("sound: game won", s.Output.ToString());
        // Two lines reading exactly 1 are expected on the result screen.
        Assert.Equal(2, Look().Split(Environment.NewLine).Count(line => line == "1"));
        Do("click share", "click yes");
        // Share and the yes answer each open a store URL, hence 2 matches.
        Assert.Equal(2, Regex.Matches(s.Output.ToString(), "open url: market://").Count);
        Do("click no");
        // Winning adds one fruit to the starting 10.
        Assert.True(Until(() => InScene("menu") && Shows("11")));
    }

    [Fact]
    public void LeavingAGame_NeedsConfirm_AndOthersSeeWhoLeft()
    {
        using var s = new Session();
        s.SignUp();
        var peer = new Peer(s, "Bob");
        ToLobby();
        Assert.True(Until(() => Shows("Bob ")));
        peer.Send("{\"action\":10}");
        Assert.True(Until(() => InScene("game") && Model.myWebSocket?.startLetter != null));
        // Zeroing actionTime lets the check below prove that a player leaving resets it to a full
        // turn.
        Model.myWebSocket.actionTime = 0;
        peer.Dispose();
        Assert.True(Until(() => Shows("Bob " + En.HAS_LEFT)));
        Assert.Equal(ActionTime, Model.myWebSocket.actionTime);
        Do("click jam");
        Assert.True(Shows(En.ARE_YOU_SURE));
        Do("click confirm");
        Assert.True(Until(() => InScene("menu")));
    }

    [Fact]
    public void Escape_QuitsOnRegistrationAndOnTheMenu()
    {
        using var s = new Session();
        Assert.True(Until(() => InScene("hello")));
        Do("escape");
        // A condition that is never true only gives the frame loop a short run, so the escape is
        // handled before Running is read.
        Assert.False(Until(() => false, 1));
        Assert.False(Engine.Running);
        s.Restart();
        s.SignUp();
        Do("escape");
        Assert.False(Until(() => false, 1));
        Assert.False(Engine.Running);
    }

    [Fact]
    public void StoredSoundSetting_IsReadAtStart()
    {
        using var s = new Session();
        s.SignUp();
        PlayerPrefs.SetInt("SOUND", 0);
        PlayerPrefs.Save();
        s.Restart();
        Assert.True(Until(() => InScene("menu")));
        // The buffer is cleared after the restart so only output from this click is checked.
        // AudioSource.Play prints "sound: " in the stub, so the stored SOUND 0 must keep the click
        // silent.
        s.Output.GetStringBuilder().Clear();
        Do("click lifes");
        MySpace.Effects.setSound(true);
        Assert.DoesNotContain("sound:", s.Output.ToString());
    }

    [Fact]
    public void FormPart_StreamsItsHeaderThenItsContents()
    {
        var part = new HTTP.FormPart("file", "text/plain", "XyZ", new System.IO.MemoryStream(Encoding.ASCII.GetBytes("hello")), "a.txt");
        // The part is read in chunks of 7, which crosses the boundary between header and contents;
        // the spare 7 bytes leave room for a last full-size call.
        var buffer = new byte[part.Length + 7];
        int total = 0, read;
        while ((read = part.Read(buffer, total, 7)) > 0) total += read;
        Assert.Equal(part.Length, total);
        // The header opens with CRLF, then the boundary, then the headers and a blank line, and
        // the 5 bytes of "hello" come straight after.
        Assert.Equal("\r\n--XyZ\r\nContent-Type: text/plain\r\nContent-disposition: form-data; name=\"file\"; filename=\"a.txt\"\r\n\r\nhello",
            Encoding.ASCII.GetString(buffer, 0, total));
    }
}
