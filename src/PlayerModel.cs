/*
 * Keeps the local player's profile, restores it from a JSON string in PlayerPrefs, and refreshes
 * it from server replies to the auth check, sign-up and life purchase. Between loads, stored and
 * server data are copied field by field into the one player object through ResetPlayerObject, so
 * the reference from GetPlayerData sees the updates. CreatePlayer and BuyExtraLife write the
 * result back to PlayerPrefs. The device token is always overwritten with the device's unique
 * identifier.
 */
using UnityEngine;
using System;

public class PlayerModel {
	private static string KEY_PREFS_PLAYER = "key pref player";
	private PlayerPOJO player;
	private RestClient restClient;

	public class HttpPlayerModelResponse{
		public bool success;
		public PlayerPOJO player;
	}

	public class HttpBuyLifeResponse{
		public bool success;
		public int updated_lifes;
	}

	public class PlayerPOJO {
		public string _id;
		public string fname;
		public string lname;
		public string email;
		public string photourl;
		public string token;
		public string devicetoken;
		public string lang;
		public string gameid;
		public string fbid;
		public string gpid;
		public string fbtoken;
		public string gptoken;
		public double jamrate;
		public double fruits;
		public int lifes;
		public float timerRefillLifes;
		public int lifesMax;
	}

	public PlayerModel () {
		LoadPlayer ();
		// When nothing is stored, LoadPlayer leaves a fresh object with no device token, and this
		// line fills it in.
		player.devicetoken = SystemInfo.deviceUniqueIdentifier;
	}

	public void SetRestClient(RestClient restClient){
		this.restClient = restClient;
	}

	public void CheckPlayer(Action<HTTP.Request, Utils.Errors> callback = null){
		restClient.CheckAuth (delegate(HTTP.Request request) {
			Utils.Errors err = Utils.CheckHttpError(request);
			if(err == Utils.Errors.None){
				string responseText = request.response.Text;
				try{
					HttpPlayerModelResponse response = (HttpPlayerModelResponse)Utils.JsonDeserialize(typeof(HttpPlayerModelResponse), responseText);
					// An unsuccessful reply leaves the player unchanged, keeps err as None and
					// saves nothing.
					if (response.success) {
						ResetPlayerObject (response.player);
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

	public void CreatePlayer(string name, Action<HTTP.Request, Utils.Errors> callback = null){
		restClient.SimpleSignUp (name, delegate(HTTP.Request request) {
			Utils.Errors err = Utils.CheckHttpError(request);
			if(err == Utils.Errors.None){
				string responseText = request.response.Text;
				try{
					HttpPlayerModelResponse response = (HttpPlayerModelResponse)Utils.JsonDeserialize(typeof(HttpPlayerModelResponse), responseText);
					if (response.success) {
						ResetPlayerObject (response.player);
						SavePlayer();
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
	
	public void SavePlayer(){
		string playertxt = Utils.SerializeToJson (typeof(PlayerPOJO), player);
		PlayerPrefs.SetString (PlayerModel.KEY_PREFS_PLAYER, playertxt);
		PlayerPrefs.Save ();
	}
	
	public void LoadPlayer(){
		// Each call creates a new object, so references taken earlier from GetPlayerData no longer
		// see later updates.
		player = new PlayerPOJO ();
		string playerprefs = PlayerPrefs.GetString (KEY_PREFS_PLAYER, string.Empty);
		if (playerprefs.Length != 0) {
			PlayerPOJO localPlayer = (PlayerPOJO)Utils.JsonDeserialize(typeof(PlayerPOJO), playerprefs);
			ResetPlayerObject(localPlayer);
		}
	}

	/// <summary>
	/// Copies only the id, session token, names, email, life fields, fruits, jamrate and photo.
	/// lang, gameid and the social ids and tokens keep their previous values.
	/// </summary>
	private void ResetPlayerObject(PlayerPOJO playerData){
		player._id = playerData._id;
		player.token = playerData.token;
		player.devicetoken = SystemInfo.deviceUniqueIdentifier;
		player.fname = playerData.fname;
		player.lname = playerData.lname;
		player.email = playerData.email;
		player.lifes = playerData.lifes;
		player.lifesMax = playerData.lifesMax;
		player.timerRefillLifes = playerData.timerRefillLifes;
		player.fruits = playerData.fruits;
		player.jamrate = playerData.jamrate;
		player.photourl = playerData.photourl;
	}

	public bool IsCompleted(){
		// The player counts as complete only when the id, session token and device token are all
		// non-null and non-empty.
		if (player._id == null || player.token == null || player.devicetoken == null){
			return false;
		}
		return player._id.Length > 0 && player.token.Length > 0 && player.devicetoken.Length > 0;
	}

	public void SetMockValues(){
		player._id = "5582d6410123748a0600002f";
		player.token = "MOCK_SESSION_TOKEN";
		player.devicetoken = "D82EE6CA-5CD7-53B0-9836-C3C27E86B8A6";
	}

	public PlayerPOJO GetPlayerData(){
		return player;
	}

	public void BuyExtraLife(int way, Action<HTTP.Request, Utils.Errors> callback){
		restClient.AddLife (way, delegate(HTTP.Request request) {
			Utils.Errors err = Utils.CheckHttpError(request);
			if(err == Utils.Errors.None){
				string response_text = request.response.Text;
				try{
					HttpBuyLifeResponse response = (HttpBuyLifeResponse)Utils.JsonDeserialize(typeof(HttpBuyLifeResponse), response_text);
					if (response.success) {
						// Only the life count changes, and the new value is saved to PlayerPrefs
						// at once.
						player.lifes = response.updated_lifes;
						SavePlayer();
					}
				}catch(Exception){
					err = Utils.Errors.JsonParseError;
				}
			}
			callback(request, err);	
		});
	}
}
