/*
 * A social platform (Google Play Games, Game Center) as SocialServices uses it: sign-in, the
 * signed-in user's id, leaderboard scores and achievement reports. Callbacks get the platform's
 * success flag.
 */
using System;

public interface ISocialServicePlatform
{
    void Authenticate(bool isManually = false);

    bool IsAuthenticated();

    string GetLocalUserId();

    void ReportScore(long score, string board, Action<bool> callback);

    bool IsAchievementsSupported();

    void ReportProgress(SocialServices.AchievementData achievementData, Action<bool> callback);
}
