/*
 * A Unity component that outlives scene loads opens a websocket for the current game and player.
 * It polls the socket once per frame, deserializes each JSON reply into a WSResponse and
 * dispatches it by action code to handlers set through the Set methods. Each handler must be
 * assigned before its action code can arrive, because dispatch invokes it directly. The component
 * keeps the list of other joined players, the server-confirmed words and a clock offset used to
 * work out ping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using HTTP;
using System.Linq;
using FullSerializer;
using UnityEngine.Analytics;

public class MyWebSocket : MonoBehaviour
{
	private WebSocket ws;
	public bool wsIsOn = true;
	public int wintype;
	public string startLetter;
	public int timerCapacity = 30;
	private DateTime gameStartTime;
	/// <summary>
	/// Milliseconds between the local clock and the server's start time, set on a successful start
	/// and subtracted from every later ping.
	/// </summary>
	private double timeDelta = 0;
	public double ping = 0;
	public int actionTime;
	public bool isStarted = false;
	public bool isFinished = false;
	public List<WSPlayer> players;
	private List<string> words;
	public Sprite[] userPics;

	private MainModel mainModel = MainModel.GetMainModelInstance();
	private GameModel.GamePOJO game;
	private PlayerModel.PlayerPOJO player;

	private Action<WSPlayer> playerJoinedEvent;
	private Action<WSResponse> playerLeftEvent;
	private Action<WSResponse> gameStartedEvent;
	private Action<WSResponse> timeBonusAddedEvent;
	private Action<WSResponse> wordConfirmedEvent;
	private Action<WSResponse> resultEvent;
	/// <summary>
	/// Defaults to a no-op, so the error path can call it even if no callback was set.
	/// </summary>
	private Action<string> errorCallback = s => {};

	public class WSPlayer {
		public string playerid;
		public string fname;
		public string lname;
		public string photourl;
	}

	/// <summary>
	/// One shape serves both incoming messages and outgoing requests; outgoing requests fill only
	/// action and, where needed, wordid or timeB.
	/// </summary>
	public class WSResponse {
		public bool success;
		public int action;
		public string playerid;
		public string wordid;
		public double score;
		public double fruits;
		public string fname;
		public string lname;
		public string photourl;
		public List<WSPlayer> playerslist;
		public string startLetter;
		public int timeB;
		public string time;
		public int actionTime;
		public double jamrate;
		public string adminid;
	}
		
	void Awake() {
		DontDestroyOnLoad (this);
	}

	IEnumerator Start()
	{
		// Waits one frame before reading the game and player from the model.
		yield return 0;
		game = mainModel.gameModel.GetGame ();
		player = mainModel.playerModel.GetPlayerData ();
		ws = new WebSocket (new Uri ("ws://" + Utils.API_IP_PORT + "/" + game._id + "/" + player._id));
		mainModel.AssignWebSocket (this);

		// Connect to Websocket
		yield return StartCoroutine(ws.Connect());

		players = new List<WSPlayer> ();
		words = new List<string> ();

		// Listening incoming wsocket messages
		while (wsIsOn)
		{
			string reply = ws.RecvString();
			if (reply != null && Utils.Parse(reply) != null)
			{
				Debug.Log ("Received: " + reply);

				WSResponse wsreponse = (WSResponse)Utils.JsonDeserialize (typeof(WSResponse), reply);
				applyWSReponse (wsreponse);
			}
			// On any socket error the loop reports it, clears the flag and exits, which falls
			// through to closing the socket.
			if (ws.Error != null)
			{
				Analytics.CustomEvent ("WS error", new Dictionary<string, object>() {

				});
				Debug.LogError("Error: " + ws.Error);
				errorCallback(ws.Error);
				wsIsOn = false;

                break;
			}

			yield return 0;
		}

		Debug.Log ("Close WS");
        ws.Close();

	}

	void applyWSReponse(WSResponse response) {
		Debug.Log (response.action + " action received");
		switch (response.action) {
		case 50:
			WSPlayer pl = new WSPlayer ();
			pl.playerid = response.playerid;
			pl.fname = response.fname;
			pl.lname = response.lname;
			pl.photourl = response.photourl;
			players.Add (pl);
			playerJoinedEvent (pl);
			break;

		case 51:
			// The full roster arrives here, and the local player's own id is skipped, so players
			// holds only the others.
			foreach (var p in response.playerslist) {
				if (p.playerid != null && !p.playerid.Equals (player._id)) {
					WSPlayer pla = new WSPlayer ();
					pla.playerid = p.playerid;
					pla.fname = p.fname;
					pla.lname = p.lname;
					pla.photourl = p.photourl;
					players.Add (pla);
					playerJoinedEvent (pla);
				}
			}
			break;

		case 10: 
			// isStarted mirrors the server's success flag, and the start handler runs whether or
			// not the start succeeded.
			isStarted = response.success;
			if (response.success) {
				Utils.RequestInterstitial ();
				startLetter = response.startLetter;
				gameStartTime = DateTime.Parse (response.time);
				actionTime = response.actionTime;
				// Offset of the local clock from the server start time, in milliseconds. For
				// example, local 12:00:01.500 against server 12:00:00.000 gives 1500.
				timeDelta = (DateTime.Now - gameStartTime).TotalMilliseconds;
				Debug.Log ("TimeDelta: " + timeDelta);
			}
			gameStartedEvent (response);
			break;

		case 201:
			if (response.success) {
				// Example: a confirmation stamped 12:00:10.000 and received locally at
				// 12:00:11.700, with timeDelta 1500, gives 1700 − 1500 = 200 ms.
				ping = (DateTime.Now - DateTime.Parse (response.time)).TotalMilliseconds - timeDelta;
				startLetter = response.startLetter;
				words.Add (response.wordid);
				Debug.Log ("Ping:" + ping);
			}
			wordConfirmedEvent (response);
			break;

		case 202:
		case 203:
			resultEvent (response);
			break;

		case 204:
			// The left handler runs while the departing player is still in players. Only the first
			// matching entry is removed, and the break stops the enumeration right after the list
			// changes.
			playerLeftEvent (response);

			WSPlayer leftedP = null;
			foreach (WSPlayer player in players) {
				if (player.playerid.Equals (response.playerid)) {
					leftedP = player;
					players.Remove (leftedP);
					break;
				}
			}
			break;

		case 250:
			timeBonusAddedEvent (response);
			break;
		}
	}

	public void SendStartGame() {
		WSResponse res = new WSResponse ();
		res.action = 10;
		SendWSResponse (res);
	}

	public void SendWord(string word) {
		// Words of one character or fewer are not sent.
		if (word.Length > 1) {
			WSResponse res = new WSResponse ();
			res.action = 101;
			res.wordid = word;
			SendWSResponse (res);
		}
	}

	void SendWSResponse(WSResponse obj) {
		string json = Utils.SerializeToJson (typeof(WSResponse), obj);
		ws.SendString (json);
	}

	public void CloseWSConnection() {
		Utils.interstitialAd.Show ();
		ws.Close ();
		wsIsOn = false;
		Destroy (this, 0.0f);
	}
		
	public void SendLose() {
		WSResponse res = new WSResponse ();
		res.action = 202;
		SendWSResponse (res);
	}

	public void requestTimeBonus() {
		WSResponse res = new WSResponse ();
		res.action = 250;
		// Each request asks for a fixed bonus of 5.
		res.timeB = 5;
		SendWSResponse (res);
	}

	public void requestBot() {
		// A bot is only requested before the game has started.
		if (!isStarted) {
			WSResponse res = new WSResponse ();
			res.action = 301;
			SendWSResponse (res);
		}
	}

	public void SetPlayerJoinedEvent(Action<WSPlayer> action) {
		this.playerJoinedEvent = action;
	}

	public void SetPlayerLeftdEvent(Action<WSResponse> action) {
		this.playerLeftEvent = action;
	}

	public void SetGameStartedEvent(Action<WSResponse> action) {
		this.gameStartedEvent = action;
	}

	public void SetTimeBonusAddedEvent(Action<WSResponse> action) {
		this.timeBonusAddedEvent = action;
	}

	public void SetWordConfirmedEvent(Action<WSResponse> action) {
		this.wordConfirmedEvent = action;
	}

	public void SetResultEvent(Action<WSResponse> action) {
		this.resultEvent = action;
	}

	public void SetErrorCallback(Action<string> action) {
		this.errorCallback = action;
	}

	/// <summary>
	/// Exact, case-sensitive match against words the server confirmed through action 201.
	/// </summary>
	public bool CheckWordUsed(string word) {
		return words.Contains (word);
	}
}
