/*
 * One daily challenge, built from an entry of the server's event list
 * ({"id":"dc_1","type":"row|normal|loss","start":unix,"end":unix}) and from its DailyChallengeSO
 * (asset named by the id in the "settings" bundle: levels, icon, description key). It is available
 * between its start and end and is timed by its end. Progress is the count of won levels (the
 * unlock count, raised by ApplyProgressMatch3UnlockCount; all levels won completes it); starting a
 * level marks it started, and a started level that ends without a win counts as lost: by the type,
 * it takes back one won level ("normal"), restarts the row ("row") or fails the challenge
 * ("loss"). Time running out fails a challenge that is not completed. Every change is written
 * to StorageController.DCHistory; an entry of the same run (same end time) is read back when the
 * challenge is built again.
 */
using Assets.Scripts.Core;
using SimpleJSON;
using UnityEngine;

public class DailyChallenge
{
    public enum Availability
    {
        NotStarted,
        Available,
        Expired
    }

    private DailyChallengeSO _settings;
    private int _currentUnlockCount;
    private bool _match3LevelStarted;

    public string Id { get; private set; }

    public DailyChallengeType Type { get; private set; }

    public int StartTime { get; private set; }

    public int EndTime { get; private set; }

    public DailyChallengeState CurrentState { get; private set; }

    public bool Expired { get; private set; }

    public string DescriptionKey
    {
        get { return _settings != null ? _settings.descriptionTextKey : string.Empty; }
    }

    public string IconPath
    {
        get { return _settings != null ? _settings.iconPath : string.Empty; }
    }

    /// <summary>
    /// Returns null for an unknown type or a challenge without settings or levels.
    /// </summary>
    public static DailyChallenge CreateDailyChallengeByJSON(JSONNode json)
    {
        DailyChallenge challenge = new DailyChallenge();
        challenge.Id = json["id"];
        string type = json["type"];
        challenge.Type = DailyChallengeExtensions.GetDailyChallengeType(type ?? string.Empty);
        challenge.StartTime = json["start"].AsInt;
        challenge.EndTime = json["end"].AsInt;
        challenge._settings = GameController.Instance.DailyChallenges.GetDailyChallengeSO(challenge.Id);

        if (challenge.Type == DailyChallengeType.Unknown || challenge._settings == null || challenge._settings.levels.Length == 0)
        {
            Debug.LogWarning("Daily challenge " + challenge.Id + " skipped: unknown type or no levels");
            return null;
        }

        DailyChallengeHistory.DailyChallengeHistoryItem item = StorageController.Instance.DCHistory.GetItemById(challenge.Id);
        if (item != null && item.EndTime == challenge.EndTime)
        {
            challenge._currentUnlockCount = item.M3Index;
            challenge.CurrentState = item.CurrentState;
            challenge._match3LevelStarted = item.Match3LevelStarted;
        }
        return challenge;
    }

    public bool IsAvailable()
    {
        return GetAvailability() == Availability.Available;
    }

    public Availability GetAvailability()
    {
        int now = DateTimeUtils.GetCurrentTime();
        if (now < StartTime)
        {
            return Availability.NotStarted;
        }
        return now < EndTime ? Availability.Available : Availability.Expired;
    }

    public bool IsTimedChallenge()
    {
        return EndTime > 0;
    }

    public int GetSecondsLeft()
    {
        return EndTime - DateTimeUtils.GetCurrentTime();
    }

    public int Match3LevelListLength()
    {
        return _settings != null ? _settings.levels.Length : 0;
    }

    public int GetCurrentMatch3UnlockCount()
    {
        return _currentUnlockCount;
    }

    /// <summary>
    /// Marks the challenge expired once its end has passed; returns true only at that moment.
    /// </summary>
    public bool CheckExpiredNow()
    {
        if (Expired || !IsTimedChallenge() || GetSecondsLeft() > 0)
        {
            return false;
        }
        ChallengeTimeIsUp();
        return true;
    }

    public void ChallengeTimeIsUp()
    {
        RecalculateExpired();
        UpdateGameWindowNotification();
    }

    public void RecalculateExpired()
    {
        if (Expired || GetAvailability() != Availability.Expired)
        {
            return;
        }
        Expired = true;
        if (CurrentState != DailyChallengeState.Completed)
        {
            CurrentState = DailyChallengeState.Failed;
        }
        _match3LevelStarted = false;
        WriteHistory();
    }

    public void StartMatch3Level(bool isStarted)
    {
        if (isStarted)
        {
            _match3LevelStarted = true;
            CurrentState = DailyChallengeState.InProgress;
            WriteHistory();
        }
        else if (_match3LevelStarted)
        {
            SubstractCurrentUnlockCount();
        }
    }

    /// <summary>
    /// A started level ended without a win: the loss is applied by the challenge's type.
    /// </summary>
    public void SubstractCurrentUnlockCount()
    {
        _match3LevelStarted = false;
        switch (Type)
        {
            case DailyChallengeType.Row:
                _currentUnlockCount = 0;
                break;
            case DailyChallengeType.ToFirstLoss:
                CurrentState = DailyChallengeState.Failed;
                break;
            default:
                _currentUnlockCount = Mathf.Max(0, _currentUnlockCount - 1);
                break;
        }
        WriteHistory();
    }

    /// <summary>
    /// A won level: the new count of won levels; the level is no longer started.
    /// </summary>
    public void ApplyProgressMatch3UnlockCount(int unlockCount)
    {
        _currentUnlockCount = unlockCount;
        _match3LevelStarted = false;
        if (unlockCount >= Match3LevelListLength())
        {
            CurrentState = DailyChallengeState.Completed;
        }
        WriteHistory();
    }

    private void WriteHistory()
    {
        StorageController.Instance.DCHistory.UpdateDailyChallengeHistoryItem(Id, _currentUnlockCount, CurrentState, EndTime, _match3LevelStarted);
    }

    private void UpdateGameWindowNotification()
    {
        if (!UIMainController.HasInstance)
        {
            return;
        }
        UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        if (gameWindow != null)
        {
            gameWindow.notificationsPanel.SetEnableChallengeElement(GameController.Instance.DailyChallenges.GetAvailableDailyChallenges().Count > 0);
        }
    }
}
