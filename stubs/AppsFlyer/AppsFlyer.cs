// Stand-in for the AppsFlyer attribution SDK (global static class). Nothing is sent: the settings
// are kept, and each event is logged and kept in TrackedEvents (tests read them).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static string AppsFlyerKey { get; private set; }
    public static string AppId { get; private set; }
    public static string AndroidId { get; private set; }
    public static bool IsDebug { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        AppsFlyerKey = key;
    }

    public static void setIsDebug(bool shouldEnable)
    {
        IsDebug = shouldEnable;
    }

    public static void setAppID(string appId)
    {
        AppId = appId;
    }

    public static void setAndroidIdData(string androidId)
    {
        AndroidId = androidId;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
        Debug.Log("AppsFlyer event " + eventName + " {" + string.Join(", ", eventValues.Select(v => v.Key + "=" + v.Value)) + "}");
    }
}
