/*
 * Default platform on top of Unity's Social.Active. Sign-in, user id and score reports go straight
 * to it, while achievements are switched off.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class UnityNativeSocialServicesPlatform : ISocialServicePlatform
{
    public virtual void Authenticate(bool isManually = false)
    {
        
    }

    public bool IsAuthenticated()
    {
        return Social.Active.localUser.authenticated;
    }

    public string GetLocalUserId()
    {
        return Social.Active.localUser.id;
    }

    public virtual void ReportScore(long score, string board, Action<bool> callback)
    {
        Social.Active.ReportScore(score, board, callback);
    }

    public virtual bool IsAchievementsSupported()
    {
        return false;
    }

    /// <summary>
    /// Throws, so callers check IsAchievementsSupported first, as CompleteAchievement does.
    /// </summary>
    public virtual void ReportProgress(SocialServices.AchievementData achievementData, Action<bool> callback)
    {
        throw new NotSupportedException();
    }
}
