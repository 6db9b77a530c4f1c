/*
 * Grants platform achievements by calling SocialServices for level streaks, the level-20
 * milestone, the first repeated booster use and booster unlocks. The progress state it reads and
 * changes lives in StorageController.Instance.Progress. Each award first checks the
 * CompletedAchievements table, and a lost life, signalled by the GameController event wired in
 * Init, resets the streak.
 */
using UnityEngine;
using System;
using Assets.Scripts.Server;

using SimpleJSON;
using Assets.Scripts.Quests;
using Assets.Scripts.Core;

public class Achievements : MonoSingleton<Achievements>
{
    protected override void Init()
    {
        // Subscribes on initialisation, so every OnLoseLife broadcast resets the no-fail streak.
        GameController.Instance.OnLoseLife.AddListener(LoseLife);
    }

    public void LevelComleted(int level)
    {
        // Finishing the same level as the last recorded one changes nothing, so replaying a level
        // does not extend the streak.
        if (StorageController.Instance.Progress.LastLevelCompleted != level)
        {
            if (level == 20)
            {
                TryReportAchievement(SocialServices.AchievementIds.CompleteTutorial);
            }
            StorageController.Instance.Progress.LastLevelCompleted = level;

            StorageController.Instance.Progress.LevelsInRowWithOutFail++;
            // Only the exact counts 3, 5, 10 and 15 award anything. For example, after the third
            // completion in a row without a lost life the three-level achievement is sent, and
            // counts above 15 send nothing more.
            switch (StorageController.Instance.Progress.LevelsInRowWithOutFail)
            {
                case 3:
                TryReportAchievement(SocialServices.AchievementIds.Complete3LevelWithOutFail);
                    break;
                case 5:
                    TryReportAchievement(SocialServices.AchievementIds.Complete5LevelWithOutFail);
                    break;
                case 10:
                    TryReportAchievement(SocialServices.AchievementIds.Complete10LevelWithOutFail);
                    break;
                case 15:
                    TryReportAchievement(SocialServices.AchievementIds.Complete15LevelWithOutFail);
                    break;
            }
        }
    }

    public void TryReportAchievement(SocialServices.AchievementIds id)
    {
        // Skips achievements already present in the stored CompletedAchievements table; the call
        // itself does not add to that table.
        if (!StorageController.Instance.Progress.CompletedAchievements.ContainsKey(id))
        {
            SocialServices.CompleteAchievement(id);
        }
    }

    public void LoseLife()
    {
        StorageController.Instance.Progress.LevelsInRowWithOutFail = 0;
    }

    public void TrackUseBooster(BoosterType type)
    {
            // The first use of a booster type only records it. The achievement is sent on the
            // second and later uses of the same type.
            if (BoostFueIsCompleted(type))
            {
                TryReportAchievement(SocialServices.AchievementIds.UseAnyPowerOutsideTutorial);
            }
    }

    private bool BoostFueIsCompleted(BoosterType type)
    {
        // Keys are the enum names. The stored counter stays at 1 and is never incremented here.
        if (StorageController.Instance.Progress.BoostsUsedCounter.ContainsKey(type.ToString()))
        {
            return true;
        }

        StorageController.Instance.Progress.BoostsUsedCounter.Add(type.ToString(),1);

        return false;
    }

    public void BoosterUnlocked(BoosterType type)
    {
        // Bomb and TwoBombs share one achievement, and DynamiteAndLightning reports two. Types not
        // listed here award nothing.
        switch (type)
        {
            case BoosterType.Bomb:
            case BoosterType.TwoBombs:
                TryReportAchievement(SocialServices.AchievementIds.UnlockWatermelon);
                break;
            case BoosterType.Dynamite:
                TryReportAchievement(SocialServices.AchievementIds.UnlockPumpkin);
                break;
            case BoosterType.Hammer:
                TryReportAchievement(SocialServices.AchievementIds.UnlockHammer);
                break;
            case BoosterType.Lightning:
                TryReportAchievement(SocialServices.AchievementIds.UnlockFruitMix);
                break;
            case BoosterType.Warhead:
                TryReportAchievement(SocialServices.AchievementIds.UnlockTnTbarre);
                break;
            case BoosterType.DynamiteAndLightning:
                TryReportAchievement(SocialServices.AchievementIds.UnlockFruitMix);
                TryReportAchievement(SocialServices.AchievementIds.UnlockPumpkin);
                break;
        }
    }
}
