/*
 * Runs the menu between games. It shows the player's lives and data and lets the player pick a
 * language, start a game search, or get a life by spending fruits or watching an ad. On start it
 * refreshes the player from the server behind a spinner. Each server callback hides the spinner
 * and shows any error. A successful life purchase, by fruits or by ad, goes straight on to the
 * game search, and a found game loads the Lobby scene. Every frame it also counts down the life
 * refill timer.
 */
using UnityEngine;
using MySpace;
using MySpace.ErrorLogic;
using MySpace.Model;
using System;
using HTTP;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class LetsPlayController : MonoBehaviour {

	MainModel mainModel = MainModel.GetMainModelInstance();
	LetsPlayViewPresenter letsPlayView;
	CanvasLifeViewPresenter canvasLifeView;
	CkeckLangViewPresenter checkLangView;
	ErrorMessageViewPresenter errorMessage;

	PlayerModel.PlayerPOJO player;

	ShowOptions adShowOptions;

	void Start () {
		player = this.mainModel.playerModel.GetPlayerData();
		
		InitViewComponents();
		SetCheckLangActions();

		//Refreshing playerModel
		mainModel.playerModel.CheckPlayer(CheckPlayerCallback);
		
		this.letsPlayView.circularProgress.setOnProgress(true);

		adShowOptions = new ShowOptions();
		// Only a "Finished" ad result earns a reward: it calls BuyExtraLife with 2 and reuses the
		// fruit purchase callback. Any other result just clears the spinner.
		adShowOptions.resultCallback = delegate (ShowResult result) {
				String res = result.ToString();
				Debug.Log("UAd: " + res);
				if (res.Equals("Finished")) {
				mainModel.playerModel.BuyExtraLife(2, BuyLifeForFruitsCallback);
				Analytics.CustomEvent("UAd Finished", new System.Collections.Generic.Dictionary<string, object> {
				});
			} else {
				Analytics.CustomEvent("UAd Canceled", new System.Collections.Generic.Dictionary<string, object> { });
				this.letsPlayView.circularProgress.setOnProgress(false);
			}
		};

		this.canvasLifeView.AdVideoBtnClickListener(AdBtnClick);
	}

	void AdBtnClick () {
		this.letsPlayView.circularProgress.setOnProgress(true);
		Advertisement.Show(null, adShowOptions);

	}

	private void InitViewComponents () {
		this.errorMessage = GetComponent<ErrorMessageViewPresenter>();
		this.letsPlayView = GetComponent<LetsPlayViewPresenter>();
		this.checkLangView = GetComponentInChildren<CkeckLangViewPresenter>();
		this.canvasLifeView = GetComponentInChildren<CanvasLifeViewPresenter>();
		letsPlayView.SetTranslation(mainModel.translation);
		checkLangView.SetTranslation(mainModel.translation);
		canvasLifeView.SetTranslation(mainModel.translation);
		checkLangView.CheckLang(mainModel.gameModel.GetPreferedLang());
		
		SetUpMenu();

		// Button listeners
		letsPlayView.SetStartButtonAction(StartButtonAction);
		letsPlayView.SetLifesMenuButtonAction(delegate {
			MySpace.Effects.PlayKeyClickSound();

			// The lives panel opens only when the player has no lives and it is hidden. Any other
			// press closes it.
			if (player.lifes == 0 && !(canvasLifeView.IsVisible())) {
				canvasLifeView.Show();
			} else {
				canvasLifeView.Hide();
			}
		});
		canvasLifeView.SetFruitsBuyButtonAction(BuyLifeForFruits);
	}

	private void SetUpMenu() {
		// Set user data
		this.letsPlayView.UpdateUserData(this.player);
		// At full lives the timer text reads "Full" instead of a countdown.
		if (player.lifes == player.lifesMax) {
			letsPlayView.UpdateTimerText("Full");
		}
	}

	private void SetCheckLangActions() {
		for(int i = 0; i < this.checkLangView.langButtons.Length; i++) {
			// Makes a copy on each pass so each listener keeps its own button index. Capturing i
			// directly would give every listener the loop's final value.
			int index = i;
			this.checkLangView.langButtons[i].onClick.AddListener(delegate {
				
				MySpace.Effects.PlayKeyClickSound();

				checkLangView.CheckLang(index);
				mainModel.gameModel.SetPreferedLang(index);
			});
		}
	}

	private void StartButtonAction () {
		MySpace.Effects.PlayKeyClickSound();
		// With no lives left, the lives panel opens instead of a search.
		if (player.lifes > 0) {
			this.letsPlayView.circularProgress.setOnProgress(true);
			mainModel.gameModel.FindGame(GameFindCallback);
		} else {
			this.canvasLifeView.Show();
		}
	}

	private void LifeTimerExecute() {
		// Counts down only below the maximum and shows the whole seconds as minutes and seconds.
		// For example, 125.4 left gives 125 s, shown as "02:05".
		if (player.lifes < player.lifesMax) {
			this.player.timerRefillLifes -= Time.deltaTime;

			int seconds = (int)(this.player.timerRefillLifes % 1200);
			int minutes = seconds / 60;
			int ostSeconds = seconds % 60;
			string format = "{0:00}";
			letsPlayView.UpdateTimerText(string.Format(format, minutes) + ":" + string.Format(format, ostSeconds));
			canvasLifeView.timerText.text = string.Format(format, minutes) + ":" + string.Format(format, ostSeconds);
			// When the whole seconds reach 0, the timer restarts at 1200, one life is added and
			// the menu is redrawn.
			if (seconds == 0) {
				this.player.timerRefillLifes = 1200;
				if (player.lifes != player.lifesMax) {
					player.lifes++;
					SetUpMenu();
				} else {
					letsPlayView.UpdateTimerText("Full");

					
			}
			}
		}
	}

	private void GameFindCallback (Request request, Utils.Errors error) {
		this.letsPlayView.circularProgress.setOnProgress(false);
		if (error != Utils.Errors.Success) {
			errorMessage.Show(Utils.GetErrorMessage(error, mainModel.translation));
		} else {
			Application.LoadLevel("Lobby");
		}
	}

	private void BuyLifeForFruits () {
		this.letsPlayView.circularProgress.setOnProgress(true);
		MySpace.Effects.PlayKeyClickSound();
		mainModel.playerModel.BuyExtraLife(0, BuyLifeForFruitsCallback);
	}

	private void BuyLifeForFruitsCallback(Request request, Utils.Errors error) {
		this.letsPlayView.circularProgress.setOnProgress(false);
		if (error != Utils.Errors.Success) {
			errorMessage.Show(Utils.GetErrorMessage(error, mainModel.translation));
		} else {
			string response = request.response.Text;
			PlayerModel.HttpBuyLifeResponse responseToClient =
				(PlayerModel.HttpBuyLifeResponse)
					Utils.JsonDeserialize(typeof(PlayerModel.HttpBuyLifeResponse), response);
			// A successful purchase starts the game search right away. A reply with success false
			// shows the message about needing fruits.
			if (responseToClient.success) {
				StartButtonAction();
			} else {
				errorMessage.Show(mainModel.translation.BUY_LIFE_NEED_FRUITS);
			}
		}
	}

	private void CheckPlayerCallback(Request request, Utils.Errors error) {
		this.letsPlayView.circularProgress.setOnProgress(false);
		if (error == Utils.Errors.Success) {
			string response = request.response.Text;
			PlayerModel.HttpPlayerModelResponse responseToClient =
				(PlayerModel.HttpPlayerModelResponse)Utils.JsonDeserialize(typeof(PlayerModel.HttpPlayerModelResponse), response);
			// A reply with success false is shown as an UnsuccessfulResponse error, and the menu
			// is not refreshed.
			if (!responseToClient.success) {
				error = Utils.Errors.UnsuccessfulResponse;
				errorMessage.Show(Utils.GetErrorMessage(error, mainModel.translation));
				return;
			} else {
				SetUpMenu();
			}
		} else {
			errorMessage.Show(Utils.GetErrorMessage(error, mainModel.translation));
		}
	}

	void Update () {
		// The refill timer advances by each frame's delta time, so it only runs while this scene
		// is open.
		LifeTimerExecute();
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}
}
