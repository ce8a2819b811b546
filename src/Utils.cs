/*
 * Shared helpers for JSON conversion with FullSerializer, mapping HTTP responses and error codes
 * to localized messages, SHA-256 hex hashing, loading an interstitial ad, and a simple font-size
 * formula. One static serializer instance is shared by all serialize and deserialize calls.
 */
using UnityEngine;
using FullSerializer;
using System;
using UnityEngine.Analytics;
using GoogleMobileAds.Api;

public class Utils
{
    public enum Errors
    {
        None,
        /// <summary>
        /// Success is an alias of None, both 0, so a switch or comparison can't tell them apart.
        /// </summary>
        Success = None,
        InternetConnectionUnavailable,
        ServerUnavailable,
        JsonParseError,
        UnsuccessfulResponse,
        ValidationName
    }

    public static string API_IP = "wordgame-api.example";
    /// <summary>
    /// Static initializers run in declaration order, so this starts with API_IP's value.
    /// </summary>
    public static string API_IP_PORT = API_IP;
    static readonly fsSerializer _serializer = new fsSerializer();

    public static fsData Parse(string json)
    {
        fsData parsed;
        fsJsonParser.Parse(json, out parsed);
        return parsed;
    }

    public static string SerializeToJson(Type type, object value)
    {
        fsData data;
        // AssertSuccessWithoutWarnings throws if serialization failed or produced warnings, so
        // callers get an exception rather than partial JSON.
        _serializer.TrySerialize(type, value, out data).AssertSuccessWithoutWarnings();
        return fsJsonPrinter.CompressedJson(data);
    }

    public static object JsonDeserialize(Type type, string serializedState)
    {
        fsData data = fsJsonParser.Parse(serializedState);
        object deserialized = null;
        _serializer.TryDeserialize(data, type, ref deserialized).AssertSuccessWithoutWarnings();
        return deserialized;
    }

    public static Errors CheckHttpError(HTTP.Request request)
    {
        if (request == null || request.response == null) {
            return Errors.InternetConnectionUnavailable;
        }
        // Any status other than 200, including other 2xx codes, is reported as ServerUnavailable.
        if (request.response.status != 200) {
            Debug.Log(request.response.status);
            return Errors.ServerUnavailable;
        }
        return Errors.None;       
    }

    public static string GetErrorMessage(Errors error, Translation t)
    {
        switch (error) {
        case Errors.InternetConnectionUnavailable:
            return t.HTTP_ERROR_INTERNET_UNAVAILABLE;
        case Errors.ServerUnavailable:
            return t.HTTP_ERROR_SERVER_UNREACHABLE;
        case Errors.JsonParseError:
            return t.JSON_PARSE_ERROR;
        case Errors.UnsuccessfulResponse:
            return t.UNSUCCESSFUL_RESPONSE;
        case Errors.ValidationName:
            return t.VALIDATE_NAME_LENGTH;
        // None and Success fall here and yield an empty string.
        default:
            return string.Empty;
        }
    }

    public static string sha256_hash(string value) {
        System.Text.StringBuilder Sb = new System.Text.StringBuilder();
        using (System.Security.Cryptography.SHA256 hash = System.Security.Cryptography.SHA256.Create())
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            byte[] result = hash.ComputeHash(enc.GetBytes(value));
            foreach (byte b in result)
                Sb.Append(b.ToString("x2"));
        }
        return Sb.ToString();
    }

    public static InterstitialAd interstitialAd;

    public static void RequestInterstitial()
    {
        Debug.Log("Request Interstitial");
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        // Each call replaces the static ad with a new instance that has its own log handlers.
        interstitialAd = new InterstitialAd(adUnitId);
        interstitialAd.AdFailedToLoad += (sender, e) => {
            Debug.Log("ad fail: " + e.Message);
        };
        interstitialAd.AdLoaded += (sender, e) => {
            Debug.Log("ad loaded");
        };
        AdRequest request = new AdRequest.Builder().Build();
        interstitialAd.LoadAd(request);
    }

    public static int GetFontSize(int width, int textLength)
    {
        // This is integer division: width 200 and length 9 give 22, and a length of 0 throws
        // DivideByZeroException.
        return width / textLength;
    }
}
