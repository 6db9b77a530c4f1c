/*
 * Google Play Games sign-in through Unity's Social API. InitAndConnect signs the local user in,
 * silently at start or when the player asks (the achievements button); Connected tells whether a
 * user is signed in now.
 */
using UnityEngine;

public static class GplayServices
{
    public static bool Connected
    {
        get { return Social.Active.localUser.authenticated; }
    }

    public static void InitAndConnect(bool isManually)
    {
        if (Connected)
        {
            return;
        }

        Social.Active.localUser.Authenticate(success =>
        {
            Debug.Log("Google Play sign-in " + (isManually ? "(by the player) " : "") + (success ? "succeeded" : "failed"));
        });
    }
}
