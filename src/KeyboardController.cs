/*
 * Handles word entry during a game. The Ok button checks the typed word against the dictionary for
 * the game's language and against the words already used, then sends it over the websocket. The
 * input restarts from the round's start letter, and GameController shows, hides and clears this
 * keyboard as turns change.
 */
using UnityEngine;
using MySpace.Model;
using MySpace;
using MySpace.ErrorLogic;

public class KeyboardController : MonoBehaviour {

	MainModel mainModel = MainModel.GetMainModelInstance();
	KeyboardViewPresenter keyboardView;
	public CircularProgress circularProgress;


	void Start () {
		InitViewComponents();
	}

	private void InitViewComponents() {
		this.keyboardView = this.gameObject.GetComponent<KeyboardViewPresenter>();
		// Needs the current game and the websocket to exist when Start runs, as the language and
		// start letter come from them.
		this.keyboardView.SetKeyboardLang(this.mainModel.gameModel.GetGame().lang);
		this.keyboardView.SetStartLetter(this.mainModel.myWebSocket.startLetter);
		this.keyboardView.SetOkButtonAction(OkButtonClickAction);
		this.keyboardView.SetHelpTranslation(this.mainModel.translation);
	}

	private void OkButtonClickAction() {
		MySpace.Effects.PlayKeyClickSound();

		string word = this.keyboardView.GetInputText();

		if (word.Length > 1) {	// Only for words with the length more than 1
			if (mainModel.dictionariesModel.CheckWord(word, this.mainModel.gameModel.GetGame().lang)) {
				if (!mainModel.myWebSocket.CheckWordUsed(word)) {
					this.circularProgress.setOnProgress(true);
					this.mainModel.myWebSocket.SendWord(word);
				}
				else {
					// Rejected words shake the field and reset it. The spinner is raised only for
					// a word that is actually sent.
					this.keyboardView.ShakeInputField();
					ClearInputField();
				}
			}
			else {
				this.keyboardView.ShakeInputField();
				ClearInputField();
			}
		}
	}

	public void ClearInputField() {
		// Clearing puts back the start letter rather than emptying the field.
		this.keyboardView.SetStartLetter(this.mainModel.myWebSocket.startLetter);
	}

	public void Show() {
		this.keyboardView.gameObject.SetActive(true);
	}

	public void Hide() {
		this.keyboardView.gameObject.SetActive(false);
	}
}
