/*
 * Reports one level's play to AnalyticsController: its start, its end (won with the moves left, or
 * lost, each with the time played and the number of tries at this level since the game started)
 * and each booster used. A won level and a booster use also go to Achievements, and a won level to
 * the social leaderboard and to the daily challenge being played.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class LevelAnalyticsCollector
    {
        private static readonly Dictionary<int, int> _tries = new Dictionary<int, int>();

        private readonly int _levelNum;
        private float _startTime;

        public LevelAnalyticsCollector(int levelNum)
        {
            _levelNum = levelNum;
        }

        private static AnalyticsController Analytics
        {
            get { return MonoSingleton<AnalyticsController>.Instance; }
        }

        private int Tries
        {
            get
            {
                int tries;
                return _tries.TryGetValue(_levelNum, out tries) ? tries : 0;
            }
        }

        private int Duration
        {
            get { return Mathf.RoundToInt(Time.time - _startTime); }
        }

        public void OnLevelStart()
        {
            _startTime = Time.time;
            _tries[_levelNum] = Tries + 1;
            if (Analytics != null)
            {
                Analytics.TrackLevelStart(_levelNum);
            }
        }

        public void OnLevelCompleted(int movesLeft)
        {
            if (Analytics != null)
            {
                Analytics.TrackLevelCompleted(_levelNum, movesLeft, Duration, Tries);
            }
            if (MonoSingleton<Achievements>.HasInstance)
            {
                MonoSingleton<Achievements>.Instance.LevelComleted(_levelNum);
            }
            SocialServices.PostLevelToLeaderBoard(_levelNum);
            DailyChallenge challenge = MonoSingleton<GameController>.Instance != null ? MonoSingleton<GameController>.Instance.DailyChallenges.GetCurrentPlayingChallenge() : null;
            if (challenge != null)
            {
                challenge.ApplyProgressMatch3UnlockCount(challenge.GetCurrentMatch3UnlockCount() + 1);
            }
        }

        public void OnLevelFailed(bool isNearWin)
        {
            if (Analytics != null)
            {
                Analytics.TrackLevelFailed(_levelNum, Duration, Tries, isNearWin);
            }
        }

        /// <summary>Called after the booster was spent, so the count before is one more than now.</summary>
        public void OnUseBooster(BoosterType type)
        {
            if (Analytics != null && MonoSingleton<GameController>.Instance != null)
            {
                Analytics.TrackUsePowerUp(type, MonoSingleton<GameController>.Instance.GetBoosterCount(type) + 1);
            }
            if (MonoSingleton<Achievements>.HasInstance)
            {
                MonoSingleton<Achievements>.Instance.TrackUseBooster(type);
            }
        }
    }
}
