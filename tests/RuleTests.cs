/*
 * Checks single rules of the game client, each as one xUnit fact: dictionary lookup and reload,
 * startup routing, language choice, server refusals, HTTP error mapping, JSON round trips, socket
 * message handling and the turn timer. The scene-level facts drive a full Session, with its own
 * server and PlayerPrefs file, and wait frame by frame through Until. The other facts call the
 * code directly and reach private members by reflection through the three helpers at the end.
 * Tests share static engine state, so they run one at a time under the assembly's disabled
 * parallelization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Session;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// One English text set, shared by all facts, against which shown and returned messages are
    /// compared.
    /// </summary>
    static readonly Translation En = new TranslationEn();

    [Fact]
    public void Dictionaries_MatchWholeWordsOfTheLanguage_AndReloadOnAHashMismatch()
    {
        // The using block ends the session's socket threads, stops its server and deletes its
        // PlayerPrefs file.
        using var s = new Session();
        Assert.True(Until(() => InScene("hello")));
        DictionariesModel dictionaries = Model.dictionariesModel;
        // Index 0 is the English dictionary here: "cat" is a whole word, the prefix "ca" is not,
        // and other indexes refuse the same word.
        Assert.True(dictionaries.CheckWord("cat", 0));
        Assert.False(dictionaries.CheckWord("ca", 0));
        Assert.False(dictionaries.CheckWord("cat", 1));
        Assert.False(dictionaries.CheckWord("cat", 2));
        // The hash string is order-sensitive: English then Russian matches, while the same two
        // hashes swapped do not.
        Assert.True(dictionaries.CompareHashes(s.State.Hash("en") + " " + s.State.Hash("ru")));
        Assert.False(dictionaries.CompareHashes(s.State.Hash("ru") + " " + s.State.Hash("en")));
        // Stores a dictionary line that differs from the server's, so on restart its hash
        // mismatches and the stored line is expected to be replaced by the server's English line.
        PlayerPrefs.SetString("key prefs dictionary0", ",cat,");
        PlayerPrefs.Save();
        s.Restart();
        Assert.True(Until(() => InScene("hello")));
        Assert.Equal(s.State.Line("en"), PlayerPrefs.GetString("key prefs dictionary0"));
    }

    [Fact]
    public void StartUp_WithAStoredPlayerTheServerDoesNotKnow_GoesToRegistration()
    {
        using var s = new Session();
        s.SignUp();
        // Empties the server's player table, so the id kept in PlayerPrefs is no longer known, and
        // startup is expected to land on registration.
        s.State.Players.Clear();
        s.Restart();
        Assert.True(Until(() => InScene("hello")));
    }

    [Fact]
    public void RussianSystemLanguages_GiveTheRussianTexts()
    {
        using var s = new Session();
        // Set after the session has forced en-US, so only the restart picks it up; a Ukrainian
        // culture is expected to give Russian texts too.
        CultureInfo.CurrentUICulture = new CultureInfo("uk-UA");
        s.Restart();
        Assert.True(Until(() => InScene("hello")));
        Assert.Contains("[play] " + new TranslationRu().HELLO_SCENE_PLAY, Look());
    }

    [Fact]
    public void FindGame_RefusedByTheServer_ShowsTheMessageAndStaysOnTheMenu()
    {
        using var s = new Session();
        s.SignUp();
        // Zero lives on the server's own record, which the client does not see, makes the find
        // request fail.
        s.State.Players[Player._id].lifes = 0;
        Do("click start");
        Assert.True(Until(() => Shows(En.UNSUCCESSFUL_RESPONSE)));
        Assert.True(InScene("menu"));
    }

    [Fact]
    public void CheckHttpError_NoAnswerIsNoConnection_AndAnyStatusBut200IsServerUnavailable()
    {
        Assert.Equal(Utils.Errors.InternetConnectionUnavailable, Utils.CheckHttpError(null));
        // A request with no response counts as no connection, the same as a null request.
        var request = new HTTP.Request("GET", "http://127.0.0.1/");
        Assert.Equal(Utils.Errors.InternetConnectionUnavailable, Utils.CheckHttpError(request));
        // Any status other than 200, even the success code 204, maps to ServerUnavailable.
        request.response = new HTTP.Response { status = 204 };
        Assert.Equal(Utils.Errors.ServerUnavailable, Utils.CheckHttpError(request));
        request.response.status = 200;
        Assert.Equal(Utils.Errors.Success, Utils.CheckHttpError(request));
    }

    [Fact]
    public void GetErrorMessage_GivesEachErrorItsText_AndSuccessNone()
    {
        Assert.Equal(En.HTTP_ERROR_INTERNET_UNAVAILABLE, Utils.GetErrorMessage(Utils.Errors.InternetConnectionUnavailable, En));
        Assert.Equal(En.HTTP_ERROR_SERVER_UNREACHABLE, Utils.GetErrorMessage(Utils.Errors.ServerUnavailable, En));
        Assert.Equal(En.JSON_PARSE_ERROR, Utils.GetErrorMessage(Utils.Errors.JsonParseError, En));
        Assert.Equal(En.UNSUCCESSFUL_RESPONSE, Utils.GetErrorMessage(Utils.Errors.UnsuccessfulResponse, En));
        Assert.Equal(En.VALIDATE_NAME_LENGTH, Utils.GetErrorMessage(Utils.Errors.ValidationName, En));
        Assert.Equal(string.Empty, Utils.GetErrorMessage(Utils.Errors.Success, En));
    }

    [Fact]
    public void Json_RoundTripsThePlayer_AndRefusesBrokenText()
    {
        var player = new PlayerModel.PlayerPOJO { _id = "a1", token = "t", fname = "Alice", fruits = 2.5, lifes = 3, timerRefillLifes = 12.5f };
        var back = (PlayerModel.PlayerPOJO)Utils.JsonDeserialize(typeof(PlayerModel.PlayerPOJO), Utils.SerializeToJson(typeof(PlayerModel.PlayerPOJO), player));
        Assert.Equal((player._id, player.token, player.fname, player.fruits, player.lifes, player.timerRefillLifes),
            (back._id, back.token, back.fname, back.fruits, back.lifes, back.timerRefillLifes));
        // Parse answers truncated text with null, while JsonDeserialize throws instead.
        Assert.Null(Utils.Parse("{\"action\":"));
        Assert.ThrowsAny<Exception>(() => Utils.JsonDeserialize(typeof(PlayerModel.PlayerPOJO), "[1,"));
    }

    [Fact]
    public void SocketMessages_SkipTheOwnEntry_RemoveTheLeaver_AndRecordOnlyConfirmedWords()
    {
        MyWebSocket socket = new GameObject().AddComponent<MyWebSocket>();
        // Built without a Session, so the private player and word list are set directly before any
        // message is applied.
        SetField(socket, "player", new PlayerModel.PlayerPOJO { _id = "me" });
        SetField(socket, "words", new List<string>());
        socket.players = new List<MyWebSocket.WSPlayer>();
        var joined = new List<string>();
        socket.SetPlayerJoinedEvent(p => joined.Add(p.playerid));
        socket.SetPlayerLeftdEvent(r => { });
        socket.SetWordConfirmedEvent(r => { });
        // Action 51 lists the own id, "bob" and an entry with no id; only "bob" is reported as
        // joined.
        Apply(socket, new MyWebSocket.WSResponse { action = 51, playerslist = new List<MyWebSocket.WSPlayer> {
            new MyWebSocket.WSPlayer { playerid = "me" }, new MyWebSocket.WSPlayer { playerid = "bob" }, new MyWebSocket.WSPlayer() } });
        Assert.Equal(new[] { "bob" }, joined);
        // Action 204 removes "bob"; the empty list shows neither the own entry nor the blank one
        // had been added.
        Apply(socket, new MyWebSocket.WSResponse { action = 204, playerid = "bob" });
        Assert.Empty(socket.players);
        string now = DateTime.Now.ToString("o");
        Apply(socket, new MyWebSocket.WSResponse { action = 201, success = true, wordid = "cat", startLetter = "t", time = now });
        // A refused word is not recorded, and only a confirmed word sets the start letter.
        Apply(socket, new MyWebSocket.WSResponse { action = 201, success = false, wordid = "dog", time = now });
        Assert.True(socket.CheckWordUsed("cat"));
        Assert.False(socket.CheckWordUsed("dog"));
        Assert.Equal("t", socket.startLetter);
    }

    [Fact]
    public void TimePanel_AddsBonusSecondsClampedToTheTurn_AndItsThreadEndsWithItsScene()
    {
        using var s = new Session();
        TimePanelController timer = new GameObject().AddComponent<TimePanelController>();
        // With a 10000 ms turn and a value starting at 0, a 4000 ms bonus gives 4.0 s, and a
        // further 8000 ms gives 12 s, clamped to 10.0.
        timer.SetTime(10000);
        timer.AddBonusTime(4000);
        Assert.Equal(4.0, GetField(timer, "currentTimeValue"));
        timer.AddBonusTime(8000);
        Assert.Equal(10.0, GetField(timer, "currentTimeValue"));
        // Marks the timer thread as running so the destroy path has a flag to clear; one frame
        // lets Unity run the destroy.
        SetField(timer, "isThreadStarted", true);
        UnityEngine.Object.Destroy(timer.gameObject);
        Engine.Frame();
        Assert.False((bool)GetField(timer, "isThreadStarted"));
    }

    /// <summary>
    /// Invokes the private message handler; a renamed method makes GetMethod return null and the
    /// call throw.
    /// </summary>
    static void Apply(MyWebSocket socket, MyWebSocket.WSResponse response) =>
        typeof(MyWebSocket).GetMethod("applyWSReponse", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(socket, new object[] { response });

    /// <summary>
    /// Looks up only private instance fields declared on the runtime type.
    /// </summary>
    static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

    static object GetField(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
}
