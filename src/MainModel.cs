/*
 * Lazily built singleton that creates the app's models in dependency order. The game and
 * dictionary models share one RestClient.
 */
using UnityEngine;

public class MainModel 
{
	public RestClient restClient;
	public PlayerModel playerModel;
	public Translation translation;
	public DictionariesModel dictionariesModel;
	public GameModel gameModel;
	public MyWebSocket myWebSocket;

	private int systemLang;
	private static MainModel _this;

	private MainModel ()
	{
		// systemLang must be set before setTranslation reads it.
		setSystemLangNum ();
		setTranslation ();
		playerModel = new PlayerModel ();
		playerModel.LoadPlayer ();
		gameModel = new GameModel ();
		restClient = new RestClient ();
		restClient.InitRestClient (playerModel);
		dictionariesModel = new DictionariesModel (restClient);
		gameModel.SetRestClient (restClient);
	}

	public static MainModel GetMainModelInstance ()
	{
		if (_this == null) {
			_this = new MainModel();
		}
		return _this;
	}

	public void AssignWebSocket(MyWebSocket webSocket){
		myWebSocket = webSocket;
	}

	private void setSystemLangNum ()
	{
		// Takes the first two letters of the SystemLanguage name: Russian gives "ru", Belarusian
		// "be" and Ukrainian "uk", which all map to 1. Every other language maps to 0, the same
		// order as DictionariesModel.Langs.
		string tmp = Application.systemLanguage.ToString ().ToLower ().Substring (0, 2);
		if (tmp.Equals ("ru") || tmp.Equals ("be") || tmp.Equals ("uk")) {
			systemLang = 1;
		} else {
			systemLang = 0;
		}
	}

	private void setTranslation ()
	{
		if (systemLang == 0) {
			translation = new TranslationEn ();
		} else {
			translation = new TranslationRu ();
		}
	}

	public int getLangNum ()
	{
		return systemLang;
	}
}
