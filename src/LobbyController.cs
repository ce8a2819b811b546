/*
 * Runs the waiting room before a game. Once the shared websocket exists, it subscribes to join,
 * leave, start and error events and keeps the player list on screen. The admin can start the game,
 * and a background thread asks the server for bots while nobody joins; other players wait behind a
 * spinner. Leaving through the confirm dialog, or a socket error, drops the socket and returns to
 * "Lets play". A successful start loads the Game scene.
 */
using UnityEngine;
using System.Collections;
using MySpace;
using MySpace.GameController;
using MySpace.ErrorLogic;
using MySpace.Model;
using System;
using WebSocketSharp;
using WebSocketSharp.Server;

public class LobbyController : MonoBehaviour {

	MainModel mainModel = MainModel.GetMainModelInstance();
	LobbyViewPresenter lobbyView;
	ErrorMessageViewPresenter errorMessage;

	public AreUSureDialogViewPresenter confirmDialogView;

	DateTime LastTimePlayerJoined;

	IEnumerator Start () {
		InitViewComponents();
		// Polls once per frame until the model holds a websocket. The check after yield registers
		// callbacks once, and the loop ends right after.
		while(mainModel.myWebSocket == null)
		{
			yield return 0;
			if (mainModel.myWebSocket != null) {
				Debug.Log("Here");
				InitWSCallbacks();
				if (this.mainModel.gameModel.GetGame().adminid.Equals(this.mainModel.playerModel.GetPlayerData()._id)) {
					CreateBotRequestThread();
				} else {
					this.lobbyView.circularProgress.setOnProgress(true);
				}
			}
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	private void CreateBotRequestThread() {
		System.Threading.Thread t = new System.Threading.Thread(AddBots);
		t.Start();
	}

	private void AddBots() {
		MyWebSocket webSocket = mainModel.myWebSocket;
		while (webSocket.isStarted == false && webSocket.wsIsOn) {
			System.Threading.Thread.Sleep(3000);
			// Every 3 s, while the game has not started and the socket is on, a bot is requested
			// unless someone joined within the last 3000 ms. For example, a join 1 s before the
			// check skips that round. Before any join, the field holds its default time, so the
			// first check passes.
			if (webSocket.wsIsOn && (DateTime.Now - LastTimePlayerJoined).TotalMilliseconds >= 3000) {
				webSocket.requestBot();
			}
		}
	}

	private void InitViewComponents () {
		this.lobbyView = GetComponent<LobbyViewPresenter>();
		this.errorMessage = GetComponent<ErrorMessageViewPresenter>();
		this.lobbyView.SetTranslation(mainModel.translation);
		this.lobbyView.SetUpMenu(this.mainModel.playerModel.GetPlayerData());
		this.lobbyView.SetBackButtonAction(BackButtonAction);
		this.lobbyView.SetUpMenu(this.mainModel.playerModel.GetPlayerData());
		// The start button is shown only when this player's id matches the game's admin id.
		this.lobbyView.SetAdminButton(this.mainModel.gameModel.GetGame().adminid.Equals(this.mainModel.playerModel.GetPlayerData()._id));
		this.lobbyView.SetStartButtonAction(StartButtonAction);

		this.confirmDialogView.SetConfirmButtonAction(ConfirmButtonAction);
		this.confirmDialogView.SetCancelButtonAction(CancelButtonAction);
		this.confirmDialogView.SetTranslation(mainModel.translation);
		this.confirmDialogView.Hide();
	}

	private void InitWSCallbacks() {
		mainModel.myWebSocket.SetPlayerJoinedEvent(playerJoinedCallback);
		mainModel.myWebSocket.SetPlayerLeftdEvent(playerLeftCallback);
		mainModel.myWebSocket.SetGameStartedEvent(gameStartedCallback);
		mainModel.myWebSocket.SetErrorCallback(this.WSErrorCallback);
	}

	private void BackButtonAction() {
		MySpace.Effects.PlayKeyClickSound();
		this.confirmDialogView.Show();
	}

	private void StartButtonAction() {
		this.lobbyView.circularProgress.setOnProgress(true);
		MySpace.Effects.PlayKeyClickSound();
		mainModel.myWebSocket.SendStartGame();
	}

	private void ConfirmButtonAction () {
		MySpace.Effects.PlayKeyClickSound();
		mainModel.myWebSocket.CloseWSConnection();
		// Removing the socket from the model means a later lobby waits for a new connection
		// instead of reusing this one.
		mainModel.myWebSocket = null;
		Application.LoadLevel("Lets play");
	}

	private void CancelButtonAction () {
		MySpace.Effects.PlayKeyClickSound();
		this.confirmDialogView.Hide();
	}

	private void playerJoinedCallback (MyWebSocket.WSPlayer player) {
		this.lobbyView.AddPlayerToList(player, mainModel.myWebSocket.userPics);

		LastTimePlayerJoined = DateTime.Now;
	}

	private void playerLeftCallback (MyWebSocket.WSResponse response) {
		this.lobbyView.RemovePlayerFromList(response.playerid);
		// When the server names this player as the new admin and it differs from the stored one,
		// this client takes over. It stores the id, shows the start button, starts its own bot
		// thread and drops the spinner.
		if (this.mainModel.playerModel.GetPlayerData()._id.Equals(response.adminid) && !response.adminid.Equals(this.mainModel.gameModel.GetGame().adminid)) {
			this.mainModel.gameModel.GetGame().adminid = response.adminid;
			this.lobbyView.SetAdminButton(true);
			CreateBotRequestThread();
			this.lobbyView.circularProgress.setOnProgress(false);
		}
	}

	private void gameStartedCallback (MyWebSocket.WSResponse response) {
		// The spinner is cleared for any reply, but only a successful start moves to the Game
		// scene.
		this.lobbyView.circularProgress.setOnProgress(false);
		if (response.success) {
			MySpace.Effects.VirateGameStartFinish();
			Application.LoadLevel("Game");
		}
	}

	private void WSErrorCallback(string error) {
		this.errorMessage.Show(mainModel.translation.HTTP_ERROR_SERVER_UNREACHABLE);
		mainModel.myWebSocket = null;
		Application.LoadLevel("Lets play");
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			this.confirmDialogView.Show();
		}
	}
}
