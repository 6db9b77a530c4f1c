/*
 * Game Center through Unity's Social API: signs the local player in and completes achievements by
 * their Game Center id (100 percent progress).
 */
using UnityEngine;

public class SimpleGC
{
    private static SimpleGC _instance;

    public static SimpleGC Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SimpleGC();
            }
            return _instance;
        }
    }

    public void AuthenticateUser()
    {
        Social.Active.localUser.Authenticate(success =>
        {
            Debug.Log("Game Center sign-in " + (success ? "succeeded" : "failed"));
        });
    }

    public void AchievementCompleted(string iosId)
    {
        Social.Active.ReportProgress(iosId, 100d, success =>
        {
            Debug.Log("Game Center achievement " + iosId + (success ? " completed" : " not reported"));
        });
    }
}
