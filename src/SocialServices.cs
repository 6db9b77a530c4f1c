/*
 * Reports levels to a leaderboard and unlocks achievements through one platform object. That
 * object is created lazily on first use and is always the Google Play one here. Init must run
 * before CompleteAchievement, since it loads the table that maps each AchievementIds name to its
 * Google Play and iOS ids from a JSON resource.
 */
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using SimpleJSON;
using UnityEngine.SocialPlatforms;


public static class SocialServices
{
    private static List<AchievementData> _achievementsData;
    private static ISocialServicePlatform _socialServicesPlatform;
    private static bool _isInit;

    public struct AchievementData
    {
        public string Uid;
        public string GplayId;
        public string IosId;

        public AchievementData(string id, string gplayId, string iosId)
        {
            Uid = id;
            GplayId = gplayId;
            IosId = iosId;
        }
    }

    /// <summary>
    /// Runs only once; later calls return at once, so the table is never loaded twice.
    /// </summary>
    public static void Init()
    {
        if (_isInit)
        {
            return;
        }
        _isInit = true;

        _achievementsData = new List<AchievementData>();
        ParseAchievementsData();
    }

    public static ISocialServicePlatform SocialServicesPlatform
    {
        get
        {
            if (_socialServicesPlatform == null)
            {
                _socialServicesPlatform = GetDefaultSocialServicesPlatform();
            }

            return _socialServicesPlatform;
        }
    }

    private static ISocialServicePlatform GetDefaultSocialServicesPlatform()
    {
        return new AndroidGooglePlaySocialServicesPlatform();
    }

    /// <summary>
    /// Expects the achievementsData text resource to be a JSON array of objects with uid, gplayId
    /// and iosId fields.
    /// </summary>
    private static void ParseAchievementsData()
    {
        var tryFile = Resources.Load("achievementsData") as TextAsset;

        var data = JSONNode.Parse(tryFile.text);
        for (var i = 0; i < data.Count; i++)
        {
            var id = (string)data[i]["uid"];
            var gplayId = (string)data[i]["gplayId"];
            var iosId = (string)data[i]["iosId"];
            var achData = new AchievementData(id, gplayId, iosId);
            _achievementsData.Add(achData);
        }
    }

    public static void PostLevelToLeaderBoard(int level)
    {
        // Stays empty on platforms other than Android and iPhone, such as the editor.
        var leaderboardId = string.Empty;

        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                leaderboardId = ConstantsSocial.LEADERBOARD_LEVELS_ID_ANDROID;
                break;
            case RuntimePlatform.IPhonePlayer:
                leaderboardId = ConstantsSocial.LEADERBOARD_LEVELS_ID_IOS;
                break;
        }

        // Nothing is reported while the player is signed out, and the score is not queued.
        if (SocialServicesPlatform.IsAuthenticated())
        {
            SocialServicesPlatform.ReportScore(level, leaderboardId, succes => { Debug.Log("report level to social-succes"); });
        }
    }

    public static void CompleteAchievement(AchievementIds id)
    {
        // Matches on the enum name; with no match, ach is the default struct whose ids are null.
        var ach = _achievementsData.FirstOrDefault(x => x.Uid == id.ToString());

        if (SocialServicesPlatform.IsAchievementsSupported())
        {
            if (SocialServicesPlatform.IsAuthenticated())
            {
                SocialServicesPlatform.ReportProgress(ach, (succes) =>
                {
                    // Stores whether the platform reported success for this achievement.
                    StorageController.Instance.Progress.CompletedAchievements.Add(id, succes);
                });
            }
            else
            {
                // While signed out, the achievement is stored as not reported.
                StorageController.Instance.Progress.CompletedAchievements.Add(id, false);
            }
        }

    }

    public enum AchievementIds
    {
        CompleteTutorial,
        Complete3LevelWithOutFail,
        Complete5LevelWithOutFail,
        Complete10LevelWithOutFail,
        Complete15LevelWithOutFail,
        UseAnyPowerOutsideTutorial,
        UnlockWatermelon,
        UnlockPumpkin,
        UnlockTnTbarre,
        UnlockFruitMix,
        RestoreLocation1,
        RestoreLocation2,
        RestoreLocation3,
        RestoreAllOldPhoto,
        UnlockHammer,
    }
}
