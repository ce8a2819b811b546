/*
 * Keeps one comma-delimited word list per language in memory and in PlayerPrefs, slot 0 for
 * English and slot 1 for Russian. The constructor restores stored lists, LoadDictionary downloads
 * and saves one, GetDictionariesHash fetches server hashes that CompareHashes checks against
 * SHA-256 of the local lists, and CheckWord searches them.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

public class DictionariesModel {
	private RestClient restClient;
	private string[] dictionaries = new string[langsCount];
	public static int langsCount = 2;
	public enum Langs {EN, RU};
	private static string KEY_PREFS_DICTIONARY = "key prefs dictionary";

	public class DictHashes{
		public string h;
	}

	public DictionariesModel(RestClient restClient){
		this.restClient = restClient;
		for (int a = 0; a < langsCount; a ++) {
			// A missing key reads back as an empty string, so an unstored slot matches no word.
			dictionaries[a] = PlayerPrefs.GetString(KEY_PREFS_DICTIONARY+a);
		}
	}

	public bool CheckPrefsDictionaries(){
		return PlayerPrefs.HasKey (KEY_PREFS_DICTIONARY+0) && PlayerPrefs.HasKey (KEY_PREFS_DICTIONARY+1);
	}

	public void LoadDictionary(Langs lang, Action<HTTP.Request, Utils.Errors> callback = null){
		string str = string.Empty;
		switch (lang) {
		case Langs.EN:
			str = "en";
			break;
		case Langs.RU:
			str = "ru";
			break;
		}
		restClient.GetDictionary (str, delegate(HTTP.Request request) {
			Utils.Errors err = Utils.CheckHttpError(request);
			if(request.response != null){
				if(request.response.status == 200){
					string tmp = request.response.Text;
					// Only the first line of the body is kept as the list. The language code is
					// the two characters starting six past the first newline: with the newline at
					// index 10 it reads indices 16 and 17. The slot comes from that code, not from
					// the requested lang, and any code other than "en" goes to slot 1.
					int n = tmp.IndexOf('\n');
					string langCode = tmp.Substring(n+6,2);
					tmp = tmp.Substring(0,n);
					if(langCode.Equals("en")){
						dictionaries[0] = tmp;
						PlayerPrefs.SetString(KEY_PREFS_DICTIONARY+0,tmp);
						PlayerPrefs.Save();
					} else {
						dictionaries[1] = tmp;
						PlayerPrefs.SetString(KEY_PREFS_DICTIONARY+1,tmp);
						PlayerPrefs.Save();
					}
				}else{
					err = Utils.Errors.ServerUnavailable;
				}
			} else {
				err = Utils.Errors.InternetConnectionUnavailable;
			}
			if(callback != null){
				callback(request,err);
			}});
	}

	public void GetDictionariesHash(Action<HTTP.Request, Utils.Errors> callback){
		restClient.GetDictionariesHash (delegate(HTTP.Request request) {

			Utils.Errors err = Utils.CheckHttpError(request);
			if(request.response != null){
				if(request.response.status != 200){
					err = Utils.Errors.ServerUnavailable;
				}
			} else {
				err = Utils.Errors.InternetConnectionUnavailable;
			}
			if(callback != null){
				callback(request,err);
			}});
	}

	public bool CompareHashes(string hashes){
		string[] serverHashes = hashes.Split (' ');
		for (int a = 0; a < langsCount; a ++) {
			// Server hashes are space-separated in slot order, so "A B" compares slot 0 with A and
			// slot 1 with B; the first mismatch returns false.
			string localHash = Utils.sha256_hash(dictionaries[a]);
			if(!localHash.Equals(serverHashes[a])){
				return false;
			}
		}
		return true;
	}

	public void ClearDictionaries(){
		for (int a = 0; a < langsCount; a ++) {
			PlayerPrefs.DeleteKey(KEY_PREFS_DICTIONARY+a);
			dictionaries[a] = string.Empty;
		}
		PlayerPrefs.Save ();
	}

	public bool CheckWord(string word, int lang){
		if (lang >= dictionaries.Length) {
			return false;
		}
		// Commas on both sides stop partial matches, so "cat" is not found inside ",cats,".
		return dictionaries [lang].Contains (',' + word + ',');
	}
}
