/*
 * Holds the player's saved progress: currencies, boosters, achievements, level position, heart
 * timer and social prompt counters. ProgressFixes records the ids of one-time repairs already
 * applied.
 */
using System.Collections.Generic;
using static SocialServices;

public class ProgressData
{
    private int _hearts;
    private int _coins;
    private int _stars;

    /// <summary>
    /// Keyed by booster type; the value is the count the player holds.
    /// </summary>
    public Dictionary<BoosterType, int> Boosters = new Dictionary<BoosterType, int>();
    public Dictionary<AchievementIds, bool> CompletedAchievements = new Dictionary<AchievementIds, bool>();
    public Dictionary<string, int> BoostsUsedCounter = new Dictionary<string, int>();
    /// <summary>
    /// Holds string ids; the list starts empty.
    /// </summary>
    public List<string> ScheduledFUEs = new List<string>();
    /// <summary>
    /// Holds the ids of applied progress fixes; ProgressFixator checks it and adds to it so that
    /// each fix runs once.
    /// </summary>
    public List<string> ProgressFixes = new List<string>();

    public int Hearts
    {
        get
        {
            return _hearts;
        }

        set
        {
            _hearts = value;
        }
    }

    public int Coins
    {
        get
        {
            return _coins;
        }

        set
        {
            _coins = value;
        }
    }

    public int Stars
    {
        get
        {
            return _stars;
        }
        set
        {
            _stars = value;
        }
    }

    public int Match3Level { get; set; }

    public bool Match3LevelStarted { get; set; }

    public bool WaitingForNextHeart { get; set; }

    /// <summary>
    /// Used together with WaitingForNextHeart.
    /// </summary>
    public int NextHeartRecoveryTime { get; set; }

    public List<string> Mails { get; set; }

    /// <summary>
    /// A new profile stamps the current time here.
    /// </summary>
    public int SaveTime { get; set; }

    public int WinningStreak { get; set; }

    public int LosingStreak { get; set; }

    public bool UsedMessegesEver { get; set; }

    public int InviteFriendsAttemtsCount { get; set; }

    public int LastLevelWithInviteFriends { get; set; }

    public int LastLevelWithFacebookReminder { get; set; }

    public int LastLevelWithRateUs { get; set; }

    public int RateUsAttempts { get; set; }

    public int FollowUsAttempts { get; set; }

    public int LastLevelWithFollowUs { get; set; }

    public int FacebookReminderAttemtsCount { get; set; }

    public int LevelsInRowWithOutFail { get; set; }

    public int LastLevelCompleted { get; set; }

    public bool EverLoginToFacebook { get; set; }

    public bool EverClickFollowUs { get; set; }

    public bool EverClickRateUs { get; set; }

    public bool FbRewardReceived { get; set; }

    /// <summary>
    /// A new profile starts with full hearts from game settings, 0 coins, 1 star and level 1, so
    /// game settings must be loadable before any ProgressData is created.
    /// </summary>
    public ProgressData()
    {
        Hearts = ResourceManager.GetGameSettings().maxHearts;
        Coins = 0;
        Stars = 1;
        Match3Level = 1;
        Mails = new List<string>();
        Boosters = new Dictionary<BoosterType, int>();
        SaveTime = DateTimeUtils.GetCurrentTime();
    }
}
