using UnityEngine;

public class WebglGoogleAnalytics
{
    private const string TRACK_EVENT_CALL = "ga('send', 'event', '{0}', '{1}')";

    public WebglGoogleAnalytics()
    {
    }

    public void TrackEvent(string eventCategory, string eventAction)
    {
#if UNITY_WEBGL && !UNITY_EDITOR
	Application.ExternalEval(string.Format(TRACK_EVENT_CALL, eventCategory, eventAction));
#endif
    }
}
