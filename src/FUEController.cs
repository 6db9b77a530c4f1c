/*
 * Decides when scripted tutorial overlays are scheduled and shown. Scheduled names live in the
 * player progress's ScheduledFUEs list, not in this object. TryScheduleNewFUE adds names whose
 * schedule condition holds, and TryShowScheduledFUE later opens the GameFUE window for the first
 * scheduled name whose show condition holds, with list order setting priority. Helper checks
 * compare the player's stars with the keys the current day's quests need.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Quests;
using UnityEngine;

public class FUEController
{
    private List<SchedulableFUE> _schedulableFUEs = new List<SchedulableFUE>();

    public FUEController()
    {
        InitSchedulableFUEs();
    }

    public void ShowGardenSceneFUE()
    {
        // Shows at most one scheduled overlay, then refreshes the game window's FUE elements if
        // that window exists.
        TryShowScheduledFUE();

        UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        if (gameWindow != null)
        {
            gameWindow.UpdateFUEElements();
        }
    }

    public void TryScheduleNewFUE()
    {
        foreach (SchedulableFUE schedulableFUE in _schedulableFUEs)
        {
            // The IsFUEScheduled check keeps the schedule condition from being re-evaluated for a
            // name already waiting.
            if (!IsFUEScheduled(schedulableFUE.Name) && schedulableFUE.ShouldScheduleFUE())
            {
                ScheduleFUE(schedulableFUE.Name);
            }
        }
    }
    
    public void TryShowScheduledFUE()
    {
        foreach (SchedulableFUE schedulableFUE in _schedulableFUEs)
        {
            if (IsFUEScheduled(schedulableFUE.Name) && schedulableFUE.ShouldShowFUE())
            {
                // Clearing before opening, then breaking, means an overlay is shown only once per
                // scheduling.
                ClearScheduledFUE(schedulableFUE.Name);
                
                UIGameFUEWindow fue = UIMainController.Instance.GetWindow<UIGameFUEWindow>("GameFUE");
                fue.OpenWindow();
                fue.LoadFUE(schedulableFUE.Name);
                
                break;
            }
        }
    }

    public void ScheduleFUE(string fueName)
    {
        // Contains keeps the list free of duplicates, so one ClearScheduledFUE removal fully
        // unschedules a name.
        if (!MonoSingleton<StorageController>.Instance.Progress.ScheduledFUEs.Contains(fueName))
        {
            MonoSingleton<StorageController>.Instance.Progress.ScheduledFUEs.Add(fueName);
        }
    }

    public void ClearScheduledFUE(string fueName)
    {
        MonoSingleton<StorageController>.Instance.Progress.ScheduledFUEs.Remove(fueName);
    }

    public bool IsFUEScheduled(string fueName)
    {
        return MonoSingleton<StorageController>.Instance.Progress.ScheduledFUEs.Contains(fueName);
    }

    public string GetUnlockBoosterFUEKey(BoosterType boosterType)
    {
        // An enum value named Abc gives unlock_booster_abc.
        return string.Format("unlock_booster_{0}", boosterType.ToString().ToLower());
    }

    public bool IsFUEWindowVisible()
    {
        return UIMainController.Instance.GetWindow("GameFUE").IsWindowVisible();
    }

    public bool ShouldShowNeedKeysFUE()
    {
        // Both quest checks return false while an overlay is visible or outside the chapter with
        // id training; otherwise exactly one holds, e.g. 3 stars against 5 required keys shows the
        // need-keys overlay.
        if (IsFUEWindowVisible()) return false;
        if (!IsTutorialLocation()) return false;
        
        var requiredKeysCount = GetMinKeysAmountForCurrentDayQuests();
        
        return MonoSingleton<GameController>.Instance.GetStars() < requiredKeysCount;
    }

    public bool ShouldShowCompleteQuestFUE()
    {
        if (IsFUEWindowVisible()) return false;
        if (!IsTutorialLocation()) return false;
        
        var requiredKeysCount = GetMinKeysAmountForCurrentDayQuests();
        
        return MonoSingleton<GameController>.Instance.GetStars() >= requiredKeysCount;
    }

    private void InitSchedulableFUEs()
    {
        GameSettings gameSettings = ResourceManager.GetGameSettings();
        
        // Scheduling happens on the level after the configured one: a configured level 7 schedules
        // when the current match-3 level is 8, and showing waits until the named building is
        // customizable.
        _schedulableFUEs.Add(new SchedulableFUE(
            gameSettings.fueRecustomizationName, 
            () => MonoSingleton<GameController>.Instance.GetMatch3Level() == gameSettings.fueRecustomizationMatch3Level + 1,
            () => MonoSingleton<GameController>.Instance.Locations.GetBuildingByName(gameSettings.fueRecustomizationBuildingName).IsCustomizable()));
        
        // History photos can show as soon as they are scheduled.
        _schedulableFUEs.Add(new SchedulableFUE(
            gameSettings.fueHistoryPhotosName, 
            () => MonoSingleton<GameController>.Instance.GetMatch3Level() == gameSettings.fueHistoryPhotosMatch3Level + 1,
            () => true));
    }
    
    private bool IsTutorialLocation()
    {
        QuestSystem questSystem = MonoSingleton<QuestSystem>.Instance;
        Chapter currentChapter = questSystem.GetCurrentChapter();
        return "training".Equals(currentChapter.Id);
    }
    
    private int GetMinKeysAmountForCurrentDayQuests()
    {
        QuestSystem questSystem = MonoSingleton<QuestSystem>.Instance;
        Chapter currentChapter = questSystem.GetCurrentChapter();
        Day currentDay = currentChapter.GetCurrentDay();
        return currentDay.GetMinKeysAmountForAvailableQuests();
    }
}
