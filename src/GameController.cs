using UnityEngine;
using MySpace;
using MySpace.GameController;
using MySpace.ErrorLogic;
using MySpace.Model;
using UnityEngine.Advertisements;
using WebSocketSharp;
using System;
using WebSocketSharp.Server;
using UnityEngine.Analytics;

public class GameController : MonoBehaviour {

	MainModel mainModel = MainModel.GetMainModelInstance();
	KeyboardController keyboardController;
	TimePanelController timePanelController;
	MenuViewPresenter menuView;
	GamePanelViewPresenter gamePanelView;
	ErrorMessageViewPresenter errorView;

	public AreUSureDialogViewPresenter areUSureDialogView;
	public GameResultViewPresenter gameResultView;
	public CircularProgress circularProgress;

	void Start () {
		this.InitViewComponents();
		InitWSCallbacks();
		

		this.menuView.SetFruits((int)this.mainModel.playerModel.GetPlayerData().fruits);
		this.menuView.SetJamButtonAction(JamButtonAction);
		this.menuView.SetTimeButtonAction(TimeButtonAction);
		this.areUSureDialogView.SetTranslation(this.mainModel.translation);
		this.areUSureDialogView.SetConfirmButtonAction(DialogConfirmButtonAction);
		this.areUSureDialogView.SetCancelButtonAction(DialogCancelButtonAction);
		this.areUSureDialogView.Hide ();

		this.gameResultView.SetExitButtonAction(ExitToLetsPlay);
		this.gameResultView.SetPlayButtonAction(ExitToLetsPlay);
		this.gameResultView.SetShareButtonAction(ShareButtonAction);
		this.gameResultView.SetYesButtonAction(YesButtonAction);
		this.gameResultView.SetNotReallyButtonAction(NotReallyButtonAction);
		this.gameResultView.Hide ();

		this.gamePanelView.HideTextOpponents();

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	private void InitViewComponents() {
		this.keyboardController = this.gameObject.GetComponentInChildren<KeyboardController>();
		this.timePanelController = this.gameObject.GetComponentInChildren<TimePanelController>();
		this.menuView = this.gameObject.GetComponentInChildren<MenuViewPresenter>();
		this.gamePanelView = this.gameObject.GetComponentInChildren<GamePanelViewPresenter>();
		this.errorView = this.gameObject.GetComponent<ErrorMessageViewPresenter>();
	}

	private void InitWSCallbacks() {
		mainModel.myWebSocket.SetPlayerLeftdEvent(PlayerLeftEvent);
		mainModel.myWebSocket.SetWordConfirmedEvent(WordConfirmedEvent);
		mainModel.myWebSocket.SetTimeBonusAddedEvent(TimeBonusAddedEvent);
		mainModel.myWebSocket.SetResultEvent(ResultEvent);
		mainModel.myWebSocket.SetErrorCallback(WSErrorCallback);
	}

	private void PlayerLeftEvent(MyWebSocket.WSResponse response) {
		foreach (MyWebSocket.WSPlayer p in mainModel.myWebSocket.players) {
			if (p.playerid.Equals(response.playerid)) {
				gamePanelView.AddSmbLeftMessage(p.fname, mainModel.translation);
				break;
			}
		}
		timePanelController.SetTime(response.actionTime);
		this.mainModel.myWebSocket.actionTime = response.actionTime;
	}

	private void WordConfirmedEvent(MyWebSocket.WSResponse response) {
		this.circularProgress.setOnProgress(false);
		if (response.success) {
			MySpace.Effects.PlayAddWordSound();
			MySpace.Effects.VibrateWordAdded();
			MyWebSocket.WSPlayer player = null;
			foreach (MyWebSocket.WSPlayer p in mainModel.myWebSocket.players) {
				if (p.playerid.Equals(response.playerid)) {
					player = p;
					break;
				}
			}
			if (player == null) {
				return;
			}

			String picId = player.photourl.Substring(3, player.photourl.Length - 3);
			int index = Convert.ToInt32(picId);
			
			if (index >= mainModel.myWebSocket.userPics.Length) {
				index = 0;
			}

			bool ownWord = false;
			if (this.mainModel.playerModel.GetPlayerData()._id == response.playerid) {
				ownWord = true;
			}

			this.gamePanelView.AddWord (response.wordid, player.fname, this.mainModel.myWebSocket.userPics[index], ownWord);
			this.keyboardController.ClearInputField();
			if (!ownWord) {
				this.timePanelController.startTimer();
				this.keyboardController.Show();
				gamePanelView.HideTextOpponents();
			}
			else {
				this.timePanelController.StopTimer();
				this.keyboardController.Hide();

				gamePanelView.SetTextOpponents(mainModel.myWebSocket.players.Count - 1, this.mainModel.translation);
				gamePanelView.ShowTextOpponents();
			}
			checkPing();
		
		}
	}

	private void checkPing() {
		if (Math.Abs(mainModel.myWebSocket.ping) > 1000) {
			errorView.Show(mainModel.translation.LOW_INTERNET);
		}
	}

	private void TimeBonusAddedEvent(MyWebSocket.WSResponse response) {
		this.circularProgress.setOnProgress(false);
		if (response.success) {
			this.mainModel.playerModel.GetPlayerData().fruits--;
			this.timePanelController.AddBonusTime(response.timeB);
			this.menuView.SetFruits((int)this.mainModel.playerModel.GetPlayerData().fruits);
		}
	}

	private void ResultEvent(MyWebSocket.WSResponse response) {
		MySpace.Effects.VirateGameStartFinish();
		this.gameResultView.Show();
		int lang = mainModel.getLangNum();
		if (response.action == 202) {
			lang = lang + 2;
			MySpace.Effects.PlayGameLoseSound();
		} else {
			MySpace.Effects.PlayGameWinSound();
		}
		this.gameResultView.SetTranslation(this.mainModel.translation, lang);
		this.gameResultView.SetScore((int)response.score, (int)response.fruits);
		mainModel.myWebSocket.CloseWSConnection();
		this.mainModel.myWebSocket = null;
	}

	private void JamButtonAction () {
		MySpace.Effects.PlayKeyClickSound();
		this.areUSureDialogView.Show();
	}

	private void TimeButtonAction () {
		this.circularProgress.setOnProgress(true);
		MySpace.Effects.PlayKeyClickSound();
		this.mainModel.myWebSocket.requestTimeBonus();
	}

	private void DialogConfirmButtonAction () {
		MySpace.Effects.PlayKeyClickSound();
		mainModel.myWebSocket.CloseWSConnection();
		mainModel.myWebSocket = null;
		Application.LoadLevel("Lets play");
		
	}

	private void DialogCancelButtonAction () {
		MySpace.Effects.PlayKeyClickSound();
		this.areUSureDialogView.Hide();
	}

	private void ExitToLetsPlay () {
		Application.LoadLevel("Lets play");
	}

	private void ShareButtonAction () {
		MySpace.Effects.PlayKeyClickSound();
#if UNITY_ANDROID
		Application.OpenURL("market://details?q=pname:com.example.wordjam/");
#elif UNITY_IPHONE
		Application.OpenURL("https://store.example/app/word-jam/id0000000000");
#endif
	}

	private void YesButtonAction () {
		MySpace.Effects.PlayKeyClickSound();
#if UNITY_ANDROID
		Application.OpenURL("market://details?q=pname:com.example.wordjam/");
#elif UNITY_IPHONE
		Application.OpenURL("https://store.example/app/word-jam/id0000000000");
#endif
	}

	private void NotReallyButtonAction () {
		Analytics.CustomEvent("don't like", new System.Collections.Generic.Dictionary<string, object> { });
		MySpace.Effects.PlayKeyClickSound();
		this.ExitToLetsPlay();
	}


	private void WSErrorCallback(string error) {
		this.errorView.Show(mainModel.translation.HTTP_ERROR_SERVER_UNREACHABLE);
		mainModel.myWebSocket = null;
		Application.LoadLevel("Lets play");
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (mainModel.myWebSocket != null) {
				this.areUSureDialogView.Show();
				return;
			}
		}
	}
}
