/*
 * Boots the app. It keeps its object alive across scenes, applies the saved sound setting, sets up
 * audio and ads, and makes sure the word dictionaries are current before checking the player. The
 * flow is a chain of callbacks: cached dictionaries lead to a hash check, and missing or outdated
 * ones are downloaded. Once the dictionaries are stored, the player is verified, ending in either
 * the registration scene or the "Lets play" scene. Any request error shows a message and stops the
 * chain.
 */
using UnityEngine;
using System;
using MySpace.ErrorLogic;
using MySpace.Model;
using MySpace;
using UnityEngine.Advertisements;

public class InitController : MonoBehaviour {

	public MainModel mainModel;
	public Translation translation;
	public DictionariesModel dictionariesModel;
	public PlayerModel playerModel;

	public AudioSource KeyClickSound;
	public AudioSource AddWordSound;
	public AudioSource GameWinSound;
	public AudioSource GameLoseSound;

	ErrorMessageViewPresenter errorMessage;

	void Start () {
		Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID", false);

		// Sound is set only when a preference was saved; otherwise Effects keeps its own setting.
		if (PlayerPrefs.HasKey("SOUND")) {
			MySpace.Effects.setSound(PlayerPrefs.GetInt("SOUND") == 1);
		}


		mainModel = MainModel.GetMainModelInstance();
		translation = mainModel.translation;
		playerModel = mainModel.playerModel;
		dictionariesModel = mainModel.dictionariesModel;
		InitViewComponents();


		// Cached dictionaries are checked against the server hashes. Without them, both are
		// downloaded straight away.
		if (dictionariesModel.CheckPrefsDictionaries()) {
			CheckDictHashes();
		} else {
			LoadDictionaries();
		}

		MySpace.Effects.InitAudioSources(KeyClickSound, AddWordSound, GameWinSound, GameLoseSound);
		Utils.RequestInterstitial();
	}
	private void InitViewComponents() {
		this.errorMessage = GetComponent<ErrorMessageViewPresenter>();
	}
	void Update () {
	}

	void Awake() {
		// Caps the frame rate at 10. DontDestroyOnLoad keeps this object and its audio sources
		// alive when later scenes load.
		Application.targetFrameRate = 10;
		DontDestroyOnLoad(this.gameObject);
	}

	private void CheckPlayer() {
		// A complete local player is confirmed with the server, and an incomplete one goes to
		// registration.
		if (playerModel.IsCompleted()) {
				playerModel.CheckPlayer(CheckPlayerCallback);
		} else {
				Application.LoadLevel("hello scene");
				Debug.Log("3");
			}
	}

	//		load dictionaries
	private void LoadDictionaries() {
		// Old entries are cleared first. Both languages then report to the same callback, which
		// moves on only when CheckPrefsDictionaries returns true.
		dictionariesModel.ClearDictionaries();

		Action<HTTP.Request, Utils.Errors> dictionaryLoaded = DictionaryLoadedCallback;
		dictionariesModel.LoadDictionary(DictionariesModel.Langs.EN, dictionaryLoaded);
		dictionariesModel.LoadDictionary(DictionariesModel.Langs.RU, dictionaryLoaded);
	}

	private void CheckDictHashes() {
		dictionariesModel.GetDictionariesHash(DictionaryHashesLoaded);
	}

	// Callbacks
	private void DictionaryHashesLoaded(HTTP.Request request, Utils.Errors error) {
		if (error != Utils.Errors.Success) {
			errorMessage.Show(Utils.GetErrorMessage(error, translation));
		} else {
			string response = request.response.Text;
			DictionariesModel.DictHashes hashes =
				(DictionariesModel.DictHashes)Utils.JsonDeserialize(typeof(DictionariesModel.DictHashes), response);
			// Matching hashes mean the cache is current, so the chain moves on to the player
			// check. Otherwise both dictionaries are fetched again.
			if (dictionariesModel.CompareHashes(hashes.h)) {	// Hashes are equal
				CheckPlayer();
			} else {
				LoadDictionaries();
			}
		}
	}

	private void DictionaryLoadedCallback(HTTP.Request request, Utils.Errors error) {
		if (error != Utils.Errors.Success) {
			errorMessage.Show(Utils.GetErrorMessage(error, translation));
		} else {
			if (dictionariesModel.CheckPrefsDictionaries()) {
				CheckPlayer();
			}
		}
	}

	private void CheckPlayerCallback(HTTP.Request request, Utils.Errors error) {
		if (error == Utils.Errors.Success) {
			string response = request.response.Text;
			PlayerModel.HttpPlayerModelResponse responseToClient =
				(PlayerModel.HttpPlayerModelResponse)Utils.JsonDeserialize(typeof(PlayerModel.HttpPlayerModelResponse), response);
			// A reply with success false sends the player back to registration.
			if (!responseToClient.success) {
				Application.LoadLevel("hello scene");
				return;
			} else {

				Application.LoadLevel("Lets play");
			}
		} else {
			errorMessage.Show(Utils.GetErrorMessage(error, translation));
		}
	}

	private void ClearPref() {
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();

	}

}
