/*
 * Sends named events as JSON POSTs to the analytics HTTP API, with the game id in the query
 * string. Init creates one persistent instance and fixes the network and client types. Login must
 * succeed before events go out: it fetches a user id and access token, and Request adds both to
 * every later body. Events tracked before that are saved to PlayerPrefs as numbered entries and
 * sent once Login succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsWeb : MonoBehaviour

{
    private const string URL = "https://analytics.example/method/";
    private const string EVENTS_CACHE_KEY = "AnalyticsCache";
    private const string LAST_EVENT_IN_CACHE_KEY = "EventsInCache";
    /// <summary>
    /// Empty until a successful Login stores the token; IsLogin looks only at this field.
    /// </summary>
    private string _internalToken;
    private long _sessionId = -1;
    private int _userId = -1;

    private static SNType _snType;
    private static SNClientType _clientType;
    private static int _clientVersion;
    private static int _gameId;
    private static AnalyticsWeb _instance;
    public bool IsLogin
    {
        get
        {
            if (string.IsNullOrEmpty(_internalToken))
            {
                return false;
            }
            return true;
        }
    }


    public enum SNType
    {
        MOBILE_ANDROID = 1,
        MOBILE_IPHONE = 2,
        FACEBOOK = 3,
        VK = 4
    }

    public enum SNClientType
    {
        WEB = 1,
        IPHONE = 2,
        ANDROID = 3
    }

    /// <summary>
    /// Later calls return the first instance and ignore their arguments, so the settings from the
    /// first call stay in force.
    /// </summary>
    public static AnalyticsWeb Init(SNType snType, SNClientType clientType, int clientVersion, int gameId)
    {
        if (_instance != null)
        {
            return _instance;
        }
        _gameId = gameId;
        _clientVersion = clientVersion;
        _snType = snType;
        _clientType = clientType;
        GameObject webAnaliticsObj = new GameObject("WebAnalitics");
        AnalyticsWeb instance = webAnaliticsObj.AddComponent<AnalyticsWeb>();
        DontDestroyOnLoad(webAnaliticsObj);
        _instance = instance;
        return instance;
    }

    public void Login(string userUid, Action<bool> callBack = null)
    {
        var json = new JSONObject();
        json.AddField("snType", (int)_snType);
        json.AddField("clientType", (int)_clientType);
        json.AddField("langCode", Application.systemLanguage.ToString());
        json.AddField("clientVersion", _clientVersion.ToString());
        json.AddField("snUserId", userUid);
        StartCoroutine(Request("CreateAccount", json, (resp, error) =>
        {
			var parsedResp = SimpleJSON.JSONNode.Parse(resp);
			var jsonObjResp = parsedResp != null ? parsedResp.AsObject : null;
			var success = jsonObjResp != null && jsonObjResp["success"].AsBool;
			// The callback gets the result before success is checked, so callers hear about
			// failures too.
			if (null != callBack)
			{
				callBack(success);
			}
			if (!success)
			{
				return;
			}

			// The id and token come from the token object nested in the response; events cached
			// before login are sent right after.
			var response = jsonObjResp["response"]["token"].AsObject;
			_userId = response["user_id"].AsInt;
			_internalToken = (string)response["access_token"];
			CheckEventsInCache();
        }));
    }

    public void TrackEvent(string eventName)
    {
        TrackEvent(eventName, new Dictionary<string, object>());
    }

    /// <summary>
    /// Each parameter becomes a top-level field of the JSON body.
    /// </summary>
    public void TrackEvent(string eventName, Dictionary<string, object> eventParams)
    {
        if (!IsLogin)
        {
            CacheEventToLocalStorage(eventName, eventParams);
            return;
        }

        var json = new JSONObject();
        foreach (var param in eventParams)
        {
            var value = param.Value;
            json.AddField(param.Key, value);
        }
        StartCoroutine(Request(eventName, json));
    }

    private IEnumerator Request(string path, JSONObject json, Action<string, string> callBack = null)
    {
        // CreateAccount is the only path sent without the token and user id.
        if (path != "CreateAccount")
        {
            json.AddField("access_token", _internalToken);
            json.AddField("userId", _userId);
        }
        var url = URL + path;
        // With game_id as the only pair, the URL becomes the base, then the path, then "?game_id="
        // and the id.
        AddParametrsToUrl(new Dictionary<string, string>() { { "game_id", _gameId.ToString() } }, ref url);

        var headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        var body = System.Text.Encoding.UTF8.GetBytes(json.ToString());
        var www = new WWW(url, body, headers);
        yield return www;
        // Without a callback the response is dropped; with one, a failed request passes an empty
        // response together with the error text.
        if (callBack != null)
        {
            var response = string.Empty;
            if (www.error == null)
            {
                response = System.Text.Encoding.UTF8.GetString(www.bytes);
            }
            callBack(response, www.error);
        }
        www.Dispose();
    }

    /// <summary>
    /// Saves the event as an object holding its name and a list of name-value pairs, under a key
    /// numbered by the counter, then raises the counter. With a counter of 2, it writes
    /// AnalyticsCache2 and the counter becomes 3.
    /// </summary>
    private void CacheEventToLocalStorage(string eventName, Dictionary<string, object> eventParams)
    {
        var cacheEvent = new JSONObject();
        cacheEvent.AddField("event", eventName);
        var data = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var param in eventParams)
        {
            var item = new JSONObject();
            item.AddField("name", param.Key);
            item.AddField("value", param.Value);
            data.Add(item);
        }
        cacheEvent.AddField("data", data);
        var lastEvent = PlayerPrefs.GetInt(LAST_EVENT_IN_CACHE_KEY);
        PlayerPrefs.SetString(EVENTS_CACHE_KEY + lastEvent, cacheEvent.ToString());
        PlayerPrefs.SetInt(LAST_EVENT_IN_CACHE_KEY, lastEvent + 1);
    }

    private void CheckEventsInCache()
    {
        var eventsInCache = PlayerPrefs.GetInt(LAST_EVENT_IN_CACHE_KEY);
        if (eventsInCache == 0)
        {
            return;
        }

        // Each stored pair is turned back into a plain field, then the event is sent and its key
        // deleted. The counter drops by one per event, so after the last of 3 events it is 0.
        for (var i = 0; i < eventsInCache; i++)
        {
			var cacheEvent = PlayerPrefs.GetString(EVENTS_CACHE_KEY + i);
			var parsedEvent = SimpleJSON.JSONNode.Parse(cacheEvent);
			var jsonObjEvent = parsedEvent.AsObject;
			var eventName = (string)jsonObjEvent["event"];
            var data = new JSONObject();
            for (var j = 0; j < jsonObjEvent["data"].Count; j++)
            {
                var paramName = (string)jsonObjEvent["data"][j]["name"];
                object value = jsonObjEvent["data"][j]["value"];
                data.AddField(paramName, value);
            }
            StartCoroutine(Request(eventName, data));
            PlayerPrefs.DeleteKey(EVENTS_CACHE_KEY + i);
            PlayerPrefs.SetInt(LAST_EVENT_IN_CACHE_KEY, eventsInCache - i - 1);
        }
    }
    
    /// <summary>
    /// Joins the pairs as key=value with &amp; between them and appends them after "?", so two
    /// pairs give "?a=1&amp;b=2".
    /// </summary>
    private static void AddParametrsToUrl(Dictionary<string, string> parameters, ref string url)
    {
        var paramsCount = parameters.Count;
        url += "?";
        var i = 0;
        foreach (KeyValuePair<string, string> kvp in parameters)
        {
            url += kvp.Key + "=" + kvp.Value;
            if (i < paramsCount - 1)
            {
                url += "&";
            }
            i++;
        }
    }
}
