/*
 * Sends the game's error reports (LogsReporter hands each error, assert or exception over as
 * "Type:condition") to the analytics server at GeneralSettings.mohicanAnalyticsUrl: a POST of
 * {"error":text, "deviceId", "deviceModel", "time":unix seconds} as JSON to that address +
 * "GameError"; the server answers {"success":true}. Failures are logged as warnings only, so a
 * failed report never reports itself again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SelladorAnalytics : SimpleMonoSingleton<SelladorAnalytics>
{
    public void SendGameError(string error)
    {
        GeneralSettings settings = ResourceManager.GetGeneralSettings();
        if (settings == null || string.IsNullOrEmpty(settings.mohicanAnalyticsUrl))
        {
            Debug.LogWarning("SelladorAnalytics: no analytics address, error not sent");
            return;
        }

        JSONObject json = new JSONObject();
        json.AddField("error", error);
        json.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        json.AddField("deviceModel", SystemInfo.deviceModel);
        json.AddField("time", DateTimeUtils.GetCurrentTime());

        Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
        StartCoroutine(Request(new WWW(settings.mohicanAnalyticsUrl + "GameError", Encoding.UTF8.GetBytes(json.ToString()), headers)));
    }

    private IEnumerator Request(WWW www)
    {
        yield return www;
        if (www.error != null)
        {
            Debug.LogWarning("SelladorAnalytics: error report not sent: " + www.error);
        }
    }
}
