/*
 * Backs the shared social calls with Game Center through SimpleGC, sending an achievement's iOS
 * id.
 */
using System;

public class IOSGameCenterSocialServicesPlatform : UnityNativeSocialServicesPlatform
{
    public IOSGameCenterSocialServicesPlatform()
    {

    }

    public override void Authenticate(bool isManually = false)
    {
        SimpleGC.Instance.AuthenticateUser();
    }

    public override bool IsAchievementsSupported()
    {
        return true;
    }

    public override void ReportProgress(SocialServices.AchievementData achievementData, Action<bool> callback)
    {
        var platform = SimpleGC.Instance;
        platform.AchievementCompleted(achievementData.IosId);

        // The callback always receives true right after the call, without waiting on any result.
        callback(true);
    }
}
