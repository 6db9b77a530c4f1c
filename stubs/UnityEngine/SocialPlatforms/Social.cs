// Stand-in for Unity's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms), the door to
// Google Play Games / Game Center sign-in. It is a sign-in stand-in, not a platform: a local user
// signs in when asked and every call answers at once. What is reported is kept in
// LocalSocialPlatform.ReportedProgress and ReportedScores (tests read them); nothing is sent.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new LocalSocialPlatform();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
    }

    public class LocalSocialPlatform : ISocialPlatform
    {
        /// <summary>Achievement id and progress of each report made while signed in.</summary>
        public static readonly List<KeyValuePair<string, double>> ReportedProgress = new List<KeyValuePair<string, double>>();

        /// <summary>Leaderboard id and score of each report made while signed in.</summary>
        public static readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();

        private readonly LocalUser _user = new LocalUser();

        public ILocalUser localUser
        {
            get { return _user; }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (Check("ReportProgress", callback))
            {
                ReportedProgress.Add(new KeyValuePair<string, double>(achievementID, progress));
                Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
                callback?.Invoke(true);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (Check("ReportScore", callback))
            {
                ReportedScores.Add(new KeyValuePair<string, long>(board, score));
                Debug.Log("Social.ReportScore " + board + " " + score);
                callback?.Invoke(true);
            }
        }

        private bool Check(string call, Action<bool> callback)
        {
            if (_user.authenticated)
            {
                return true;
            }
            Debug.LogWarning("Social." + call + ": the local user must authenticate first");
            callback?.Invoke(false);
            return false;
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Social.ShowAchievementsUI");
        }

        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public string id
            {
                get { return authenticated ? "local-player" : "0"; }
            }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Social: local user signed in");
                callback?.Invoke(true);
            }
        }
    }
}
