/*
 * Holds the current game record and fills it from the server's find-game reply. The preferred
 * language is stored on that same record and sent as the search parameter.
 */
using UnityEngine;
using System;

public class GameModel {
	private RestClient restClient;
	private GamePOJO game;

	public GameModel() {
		game = new GamePOJO ();
	}

	public void SetRestClient(RestClient restClient){
		this.restClient = restClient;
	}

	public void SetPreferedLang(int value){
		game.lang = value;
	}

	public int GetPreferedLang(){
		return game.lang;
	}

	public void FindGame(Action<HTTP.Request, Utils.Errors> callback = null){
		// On success the whole record is replaced, so afterwards the language preference is
		// whatever the server returned.
		restClient.FindGame (game.lang,0, delegate(HTTP.Request request) {
			Utils.Errors err = Utils.CheckHttpError(request);
			if(err == Utils.Errors.None){
				string responseText = request.response.Text;
				try{
					HttpGamePojoResponse response = (HttpGamePojoResponse)Utils.JsonDeserialize(typeof(HttpGamePojoResponse), responseText);
					if (response.success) {
						game = response.game;
					} else {
						err = Utils.Errors.UnsuccessfulResponse;
					}
				}catch(Exception){
					err = Utils.Errors.JsonParseError;
				}
			}
			if(callback != null){
				callback(request,err);
			}
		});
	}

	public GamePOJO GetGame(){
		return game;
	}

	public void ClearGame(){
		// Only port, admin id and creation time are reset; _id, lang and wintype keep their
		// values.
		game.port = -1;
		game.adminid = string.Empty;
		game.createdat = string.Empty;
	}

	public class GamePOJO{
		public int port;
		public string createdat;
		public string _id;
		public int lang;
		public int wintype;
		public string adminid;
	}

	public class HttpGamePojoResponse{
		public bool success;
		public GamePOJO game;
		public string adminid;
	}
}
