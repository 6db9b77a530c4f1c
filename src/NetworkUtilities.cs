/*
 * Connectivity check that requests a URL and reports through a callback whether it finished
 * without error within a timeout.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using UnityEngine;

public class NetworkUtilities : MonoSingleton<NetworkUtilities>
{
    public static void CheckFBInternetConnection(Action<bool> callback)
    {
        // Gets the singleton through CreateInstance to host the coroutine, then probes the
        // Facebook mobile site with a 5-second limit.
        NetworkUtilities instnc = MonoSingleton<NetworkUtilities>.CreateInstance(true);
        instnc.CheckInternetConnection("https://m.facebook.com/", 5, callback);
    }

    public void CheckInternetConnection(string url, int timeout, Action<bool> callback)
    {
        StartCoroutine(CheckInternetConnectionCoroutine(url, timeout, callback));
    }

    IEnumerator CheckInternetConnectionCoroutine(string url, int timeout, Action<bool> callback)
    {
        float startTime = Time.time;
        WWW www = new WWW(url);

        // Polled once per frame; on timeout the callback gets false even if the request succeeds
        // later.
        while (!www.isDone && Time.time < startTime + timeout)
        {
            yield return null;
        }
        callback(www.isDone && www.error == null);
        www.Dispose();
    }
}
