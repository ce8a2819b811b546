/*
 * Sends the game's REST requests: each public method fixes an HTTP method and path, adds the
 * player's id and tokens where the server must know who asks, and Send fires a request to
 * Utils.API_IP_PORT whose result goes to the callback. InitRestClient must run before any call
 * that reads the player, and it also hands this client to the model.
 */
using System;

public class RestClient {
	private PlayerModel playerModel;

	public void InitRestClient(PlayerModel playerModel){
		this.playerModel = playerModel;
		playerModel.SetRestClient (this);
	}

	public void GetDictionary(string lang, Action<HTTP.Request> callback){
		Send ("GET", "/dictionary/" + lang, callback);
	}

	public void GetDictionariesHash(Action<HTTP.Request> callback){
		Send ("GET", "/dictionaries/hash", callback);
	}

	public void CheckAuth(Action<HTTP.Request> callback){
		Send ("GET", "/player/auth?" + PlayerQuery (), callback);
	}

	public void SimpleSignUp(string name, Action<HTTP.Request> callback){
		// The name is escaped, so spaces or an ampersand stay inside the fname value.
		Send ("POST", "/player/signup?fname=" + Uri.EscapeDataString (name) + "&" + PlayerQuery (), callback);
	}

	public void FindGame(int lang, int wintype, Action<HTTP.Request> callback){
		Send ("POST", "/game/find?lang=" + lang + "&wintype=" + wintype + "&" + PlayerQuery (), callback);
	}

	public void AddLife(int way, Action<HTTP.Request> callback){
		Send ("POST", "/player/addlife?way=" + way + "&" + PlayerQuery (), callback);
	}

	// Tells the server who asks: the stored id, session token and device token.
	private string PlayerQuery(){
		PlayerModel.PlayerPOJO player = playerModel.GetPlayerData ();
		// A field still null, as before sign-up, goes out as an empty value.
		return "_id=" + Uri.EscapeDataString (player._id ?? string.Empty)
			+ "&token=" + Uri.EscapeDataString (player.token ?? string.Empty)
			+ "&devicetoken=" + Uri.EscapeDataString (player.devicetoken ?? string.Empty);
	}

	private void Send(string method, string path, Action<HTTP.Request> callback){
		new HTTP.Request (method, "http://" + Utils.API_IP_PORT + path).Send (callback);
	}
}
