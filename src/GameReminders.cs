/*
 * Decides when to open the RateUs and FollowUs windows from the player's match-3 level. Each
 * public check returns early if the player ever clicked that prompt, reads its settings and stored
 * counters, and passes the counters by reference to CheckForReminder, whose callback stores the
 * updated values, saves and opens the window.
 */
using System;
using Assets.Scripts.Core;
using UnityEngine;

public static class GameReminders
{
    public static void CheckForRateUs()
    {
        if (MonoSingleton<StorageController>.Instance.Progress.EverClickRateUs) return;
        
        GameSettings gameSettings = ResourceManager.GetGameSettings();
        StorageController storageController = MonoSingleton<StorageController>.Instance;

        int rateUsMinLevel = gameSettings.rate_us_min_level;
        int rateUsLevelsBetween = gameSettings.rate_us_levels_between;
        int rateUsMaxAttempts = gameSettings.rate_us_max_attempts;

        int rateUsAttempts = storageController.Progress.RateUsAttempts;
        int lastLevelWithRateUs = storageController.Progress.LastLevelWithRateUs;
        
        // The lambda captures rateUsAttempts and lastLevelWithRateUs, and CheckForReminder updates
        // those same variables by reference before invoking it, so the new values are what get
        // stored.
        Action onSuccessReminder = () =>
        {
            storageController.Progress.RateUsAttempts = rateUsAttempts;
            storageController.Progress.LastLevelWithRateUs = lastLevelWithRateUs;
            storageController.SaveAll(false);
            UIMainController.Instance.GetWindow("RateUs").OpenWindow();
        };
        
        CheckForReminder(rateUsMinLevel, rateUsMaxAttempts, rateUsLevelsBetween, ref rateUsAttempts, ref lastLevelWithRateUs, onSuccessReminder);
    }
    
    public static void CheckForFollowUs()
    {
        GameSettings gameSettings = ResourceManager.GetGameSettings();
        StorageController storageController = MonoSingleton<StorageController>.Instance;

        if (storageController.Progress.EverClickFollowUs) return;
        
        int followUsMinLevel = gameSettings.follow_us_min_level;
        int followUsLevelsBetween = gameSettings.follow_us_levels_between;
        int followUsMaxAttempts = gameSettings.follow_us_max_attempts;

        int followUsAttempts = storageController.Progress.FollowUsAttempts;
        int lastLevelWithFollowUs = storageController.Progress.LastLevelWithFollowUs;

        Action onSuccessReminder = () =>
        {
            storageController.Progress.FollowUsAttempts = followUsAttempts;
            storageController.Progress.LastLevelWithFollowUs = lastLevelWithFollowUs;
            storageController.SaveAll(false);
            UIMainController.Instance.GetWindow("FollowUs").OpenWindow();
        };
        
        CheckForReminder(followUsMinLevel, followUsMaxAttempts, followUsLevelsBetween, ref followUsAttempts, ref lastLevelWithFollowUs, onSuccessReminder);
    }

    internal static void CheckForReminder(int minLevel, int maxAttempts, int levelsBetween, ref int attempts, ref int lastLevel, Action callBack)
    {
        int currentLevel = MonoSingleton<StorageController>.Instance.Progress.Match3Level;

        // Proceeds on reaching minLevel for the first time, or above minLevel once levelsBetween
        // levels have passed since lastLevel: with minLevel 10, levelsBetween 5 and lastLevel 0,
        // level 10 shows, 11 to 14 skip, and 15 or later shows.
        if ((currentLevel != minLevel || lastLevel == currentLevel) && (currentLevel <= minLevel || currentLevel < lastLevel + levelsBetween)) return;
        // maxAttempts 0 means no limit; otherwise, e.g. with 3, the prompt stops once attempts
        // reaches 3.
        if (maxAttempts != 0 && maxAttempts <= attempts) return;
        
        // Counters change only when the prompt will show, so a skipped check leaves stored values
        // untouched.
        lastLevel = currentLevel;
        attempts++;

        callBack.Invoke();
    }

    public static void RateUsProcess()
    {
        var urlMarket = "https://play.google.com/store/apps/details?id=com.caldebex.familyyards";

        AppUtils.OpenLinkInNewTab(urlMarket, false);
    }
}
