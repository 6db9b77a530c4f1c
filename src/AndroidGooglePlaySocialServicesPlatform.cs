/*
 * Backs the shared social calls with Google Play. Sign-in goes through GplayServices, and an
 * achievement is completed by reporting 100 percent progress for its Google Play id.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AndroidGooglePlaySocialServicesPlatform : UnityNativeSocialServicesPlatform
{
    public override void Authenticate(bool isManually = false)
    {
        GplayServices.InitAndConnect(isManually);
    }

    public override bool IsAchievementsSupported()
    {
        return true;
    }

    public override void ReportProgress(SocialServices.AchievementData achievementData, Action<bool> callback)
    {
        Social.Active.ReportProgress(achievementData.GplayId, 100d, callback);
    }
}
