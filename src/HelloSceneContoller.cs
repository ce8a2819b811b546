/*
 * Drives the first-run screen. It wires the play, Google and Facebook buttons and the registration
 * dialog to their handlers. Play opens the dialog, and confirming it checks the name locally and
 * asks the player model to create the player. On success it moves to the "Lets play" scene.
 */
using UnityEngine;
using MySpace;
using MySpace.Model;
using MySpace.ErrorLogic;

public class HelloSceneContoller : MonoBehaviour {

	MainModel mainModel = MainModel.GetMainModelInstance();
	HelloSceneViewPresenter helloSceneView;
	ErrorMessageViewPresenter errorMessage;
	RegDialogViewPresenter regDialog;

	void Start () {
		InitViewComponents();
	}

	void Update () {
		// Escape quits the application from this scene instead of going back.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}

	private void InitViewComponents () {
		this.errorMessage = GetComponent<ErrorMessageViewPresenter>();
		this.helloSceneView = GetComponent<HelloSceneViewPresenter>();
		this.regDialog = GetComponentInChildren<RegDialogViewPresenter>();
		helloSceneView.SetTranslation(mainModel.translation);
		regDialog.SetTranslation(mainModel.translation);

		helloSceneView.SetPlayBtnAction(PlayBtnClick);
		helloSceneView.SetGoogleBtnAction(GoogleBtnClick);
		helloSceneView.SetFacebookBtnAction(FacebookBtnClick);

		regDialog.SetConfirmAction(RegPlayerAction);
	}

	// Click listeners
	private void PlayBtnClick() {
		MySpace.Effects.PlayKeyClickSound();
		Debug.Log("Play btn click");
		this.regDialog.Show();
	}

	private void GoogleBtnClick() {
		MySpace.Effects.PlayKeyClickSound();
		Debug.Log("G+ btn click");
	}

	private void FacebookBtnClick() {
		MySpace.Effects.PlayKeyClickSound();
		Debug.Log("Fb btn click");
	}

	// Action on registration
	private void RegPlayerAction() {
		MySpace.Effects.PlayKeyClickSound();
		this.helloSceneView.circularProgress.setOnProgress(true);
		string name = this.regDialog.GetFieldValue();
		// Names under four characters are rejected before any request is made. For example, "Bob"
		// (3) shows the name validation message, and the spinner is cleared first so it does not
		// stay on.
		if (name.Length < 4) {
			this.helloSceneView.circularProgress.setOnProgress(false);
			Utils.Errors error = Utils.Errors.ValidationName;
			errorMessage.Show(Utils.GetErrorMessage(error, mainModel.translation));
			return;
		}
		// Creation is asynchronous. The callback clears the spinner in both outcomes, and only a
		// Success result leaves the scene.
		mainModel.playerModel.CreatePlayer(name, delegate(HTTP.Request request, Utils.Errors error) {
			this.helloSceneView.circularProgress.setOnProgress(false);
			if (error != Utils.Errors.Success) {
				errorMessage.Show(Utils.GetErrorMessage(error, mainModel.translation));
			} else {
				Application.LoadLevel("Lets play");
			}
		});
	}

}
