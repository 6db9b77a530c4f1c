/*
 * Holds tunable game values in a ScriptableObject asset: heart limits and prices, thresholds for
 * the social and rating prompts, booster prices and unlock levels, fail deals, speed-up price
 * brackets and dated themed skins. The lookup methods scan these serialized arrays in order and
 * return the first match, or a fixed fallback value when nothing matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSettings : ScriptableObject
{
    /// <summary>
    /// Lookups return the first entry whose type matches, so a later entry for the same type is
    /// never read.
    /// </summary>
    [System.Serializable]
    public struct BoosterSettings
    {
        public BoosterType type;
        public int coins;
        public int minMatch3Level;
        public bool autoReward;
    }

    [System.Serializable]
    public struct DealForFail
    {
        public int PackageIndex;
        public int BombsCount;
        public int DynamiteCount;
        public int WarheadsCount;
        public int LightningCount;
        public int HammerCount;
        public int price;
        public float time;
        public int moves;
    }

    [System.Serializable]
    public struct SpeedUpPrice
    {
        public int timeLeft;
        public int priceValue;
    }
    /// <summary>
    /// Describes a yearly window that starts on the given day and month of the current year and
    /// lasts TematicGameSkinDuration, in the same units as DateTimeUtils' Unix time.
    /// </summary>
    [System.Serializable]
    public struct TematicGameSkin
    {
        public string skinName;
        public int StartSkinDay;
        public int StartSkinMonth;
        public int TematicGameSkinDuration;
    }
    public int maxHearts;
    public int playableLevelsLimit;
    public int oneHeartPrice;
    public int heartRecoveryTime;
    public int inviteFriendsMinLevel;
    public int levels_between_invite_friends;
    public int max_display_attempts_invite_friends;
    public int facebook_login_reward_coins;
    public int facebook_reminder_min_level;
    public int levels_between_facebook_reminder;
    public int max_display_attempts_facebook_reminder;
    public int facebook_reminder_button_lifetime;
    public int rate_us_min_level;
    public int rate_us_levels_between;
    public int rate_us_max_attempts;
    public int follow_us_min_level;
    public int follow_us_levels_between;
    public int follow_us_max_attempts;
    public int follow_us_reward_value;
    public string fueRecustomizationName;
    public int fueRecustomizationMatch3Level;

    public string fueRecustomizationBuildingName;

    public string fueHistoryPhotosName;
    public int fueHistoryPhotosMatch3Level;

    public int[] rewardDays;
    public BoosterSettings[] boosterSettings;
    public DealForFail[] failDeals;
    public int lostLizardDealPrice;
    public SpeedUpPrice[] speedUpPrices;
    public string BundlesPostfixSD;
    public string BundlesPostfixHD;
    public int magicBoxMinLevel;
    public List<TematicGameSkin> TematicGameSkins = new List<TematicGameSkin>();

    [SerializeField]
    private List<string> _progressFixes;

    /// <summary>
    /// Returns the name of the first skin whose window contains the current time, or an empty
    /// string if none does. Entries with a zero day or month are skipped. A day and month that do
    /// not exist in the current year, such as 29 February in a non-leap year, make the DateTime
    /// constructor throw.
    /// </summary>
    public string GetCurrentTematicSkinName()
    {
        if (TematicGameSkins.Count == 0)
            return string.Empty;
        foreach (var tematicGameSkin in TematicGameSkins)
        {
            if (tematicGameSkin.StartSkinMonth == 0 || tematicGameSkin.StartSkinDay == 0)
            {
                continue;
            }

            int time;
            int beginningTime;
            DateTime dateTimeNow = DateTime.Now;
            beginningTime = DateTimeUtils.DateTimeToUnixTime(new DateTime(dateTimeNow.Year,tematicGameSkin.StartSkinMonth, tematicGameSkin.StartSkinDay));
            time = DateTimeUtils.GetCurrentTime();
            if (beginningTime <= time && beginningTime + tematicGameSkin.TematicGameSkinDuration >= time)
                return tematicGameSkin.skinName;
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the coin price of the first matching entry, or 9999 when the type has no entry.
    /// </summary>
    public int GetBoosterPrice(BoosterType type)
    {
        for (int i = 0; i < boosterSettings.Length; ++i)
        {
            if (boosterSettings[i].type == type)
            {
                return boosterSettings[i].coins;
            }
        }
        return 9999;
    }

    /// <summary>
    /// Returns 0 when the type has no entry.
    /// </summary>
    public int GetBoosterMinMatch3Level(BoosterType type)
    {
        for (int index = 0; index < boosterSettings.Length; ++index)
        {
            if (boosterSettings[index].type == type)
            {
                return boosterSettings[index].minMatch3Level;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns true only for an autoReward entry whose unlock level equals currentLevel exactly, so
    /// it fires on that one level and not on later ones. When it returns false, the out value is
    /// Lightning and carries no meaning.
    /// </summary>
    public bool IsNewBoosterUnlocked(int currentLevel, out BoosterType type)
    {
        for (int i = 0; i < boosterSettings.Length; ++i)
        {
            if (boosterSettings[i].autoReward && boosterSettings[i].minMatch3Level == currentLevel)
            {
                type = boosterSettings[i].type;
                return true;
            }
        }

        type = BoosterType.Lightning;
        return false;
    }

    /// <summary>
    /// Returns the price of the first bracket whose timeLeft is at or below the given time, so
    /// brackets must be ordered from the largest threshold down. Example: brackets {3600→50,
    /// 600→20} give 50 for 4000, 20 for 1200 and 0 for 300.
    /// </summary>
    public int GetSpeedUpPrice(int timeLeft)
    {
        for (int i = 0; i < speedUpPrices.Length; ++i)
        {
            if (timeLeft >= speedUpPrices[i].timeLeft)
            {
                return speedUpPrices[i].priceValue;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the serialized list itself, not a copy.
    /// </summary>
    public IEnumerable<string> GetProgressFixes()
    {
        return _progressFixes;
    }
}
