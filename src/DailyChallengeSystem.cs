/*
 * Holds the daily challenges by id and requests them from the server as soon as it is constructed.
 * The response callback parses each entry, reconciles it with the saved history in
 * StorageController and stores it. It then rebuilds the timed-challenge list and switches the game
 * window's challenge notification on or off. Callers read the map, track the challenge being
 * played and forward level starts and cached unlock counts to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.Core;
using Assets.Scripts.Server;
using UnityEngine;

public class DailyChallengeSystem
{
    private DailyChallenge currentPlayingDailyChallenge;
    /// <summary>
    /// Maps id to challenge; a later server response replaces entries that share an id.
    /// </summary>
    private Dictionary<string, DailyChallenge> _challenges = new Dictionary<string, DailyChallenge>();
    private StringBuilder _cachedStringBuilder = new StringBuilder();
    /// <summary>
    /// Stays null until the first successful load, so UpdateTimedChallenges does nothing before
    /// then.
    /// </summary>
    private DailyChallenge[] _timedChallengesArray;

    public DailyChallengeSystem()
    {
        this.LoadDailyChallengesFromServer();
    }

    /// <summary>
    /// The challenges are built anew, so no challenge is being played any more.
    /// </summary>
    public void LoadDailyChallengesFromServer()
    {
        this.currentPlayingDailyChallenge = null;
        Server.Instance.GetEvents(OnGotDailyChallenges);
    }

    public Dictionary<string, DailyChallenge> GetDailyChallenges()
    {
        return this._challenges;
    }

    /// <summary>
    /// Builds a new map of challenges that report IsAvailable and are neither Completed nor Failed.
    /// Its count decides whether the notification is shown after each load.
    /// </summary>
    public Dictionary<string, DailyChallenge> GetAvailableDailyChallenges()
    {
        Dictionary<string, DailyChallenge> result = new Dictionary<string, DailyChallenge>();
        foreach(KeyValuePair<string, DailyChallenge> item in this._challenges)
        {
            if(item.Value.IsAvailable() 
                && item.Value.CurrentState != DailyChallengeState.Completed 
                && item.Value.CurrentState != DailyChallengeState.Failed)
            {
                result.Add(item.Key, item.Value);
            }
        }

        return result;
    }

    public DailyChallengeSO GetDailyChallengeSO(string id)
    {
        if(string.IsNullOrEmpty(id))
        {
            return null;
        }

        return AssetBundlesLoader.Instance.GetBundleAssetByName<DailyChallengeSO>("settings", id, true);
    }

    public DailyChallenge GetCurrentPlayingChallenge()
    {
        return this.currentPlayingDailyChallenge;
    }

    public void SetCurrentPlayingChallenge(DailyChallenge challenge)
    {
        this.currentPlayingDailyChallenge = challenge;
    }

    private void LogChallenges()
    {
        if (_challenges == null)
        {
            return;
        }

        // Zeroing Length reuses the builder. The line reads "id-code id-code " with the
        // availability written as an integer.
        this._cachedStringBuilder.Length = 0;
        this._cachedStringBuilder.Append("Challenges availability: ");
        foreach (DailyChallenge c in this._challenges.Values)
        {
            this._cachedStringBuilder.Append(c.Id);
            this._cachedStringBuilder.Append('-');
            this._cachedStringBuilder.Append((int)(c.GetAvailability()));
            this._cachedStringBuilder.Append(' ');
        }

        UnityEngine.Debug.LogWarning(this._cachedStringBuilder.ToString());
    }

    /// <summary>
    /// The array is built only after a server load, so challenges added later by ApplyProgress are
    /// not checked here.
    /// </summary>
    public void UpdateTimedChallenges()
    {
        if(_timedChallengesArray != null)
        {
            for (int i = 0; i < _timedChallengesArray.Length; i++)
            {
                if (_timedChallengesArray[i].CheckExpiredNow())
                {

                }
            }
        }
    }

    private void CreateTimedChallengesList()
    {
        if(_challenges == null)
        {
            return;
        }

        _timedChallengesArray = _challenges.Values.Where(x => x.IsTimedChallenge()).ToArray();
    }

    /// <summary>
    /// A failed request leaves the current challenges untouched. A parse exception is logged here,
    /// and entries stored before it stay in the map.
    /// </summary>
    private void OnGotDailyChallenges(bool success, string resp)
    {
        if(ResourceManager.GetGeneralSettings().DebugMode)
        {
            UnityEngine.Debug.Log(resp);
        }

        if (success)
        {
            try
            {
                this.AddChallengesByJson(resp);
            }
            catch(Exception e)
            {
                UnityEngine.Debug.LogError(e.Message);
            }
        }
    }

    private void AddChallengesByJson(string jsonString)
    {
        SimpleJSON.JSONNode o = SimpleJSON.JSONNode.Parse(jsonString);

        // A response without a "data" array gives null here, so the loop throws and the error is
        // logged by OnGotDailyChallenges.
        SimpleJSON.JSONArray jsonData = o["data"] as SimpleJSON.JSONArray;

        
        for (int i = 0; i < jsonData.Count; i++)
        {
            DailyChallenge dc = DailyChallenge.CreateDailyChallengeByJSON(jsonData[i]);

            if (dc != null)
            {
                // Runs before storing, since it may drop the saved item or lower this challenge's
                // unlock count.
                UpdateHistory(dc);                

                if (this._challenges.ContainsKey(dc.Id))
                {   
                    _challenges[dc.Id] = dc;
                }
                else
                {
                    this._challenges.Add(dc.Id, dc);
                }

                _challenges[dc.Id].RecalculateExpired();
            }
        }

        LogChallenges();

        CreateTimedChallengesList();

        var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");


        if(gameWindow != null)
        {
            if(GetAvailableDailyChallenges().Count > 0)
            {
                gameWindow.notificationsPanel.SetEnableChallengeElement(true);
            }
            else
            {
                gameWindow.notificationsPanel.SetEnableChallengeElement(false);
            }
            
        }
    }

    /// <summary>
    /// Saved EndTime 500, new StartTime 600, not Completed: the item belongs to an earlier run and
    /// is removed. Saved EndTime 800, current time 900, new run 600 to 1200: the item is first
    /// marked Failed in place, then removed because the new run ends later. Any item that survives
    /// these checks, Completed ones included, and has Match3LevelStarted lowers the new challenge's
    /// unlock count.
    /// </summary>
    private void UpdateHistory(DailyChallenge challengeByJson)
    {
        DailyChallengeHistory.DailyChallengeHistoryItem hItem = StorageController.Instance.DCHistory.GetItemById(challengeByJson.Id);

        if (hItem != null)
        {
            if (hItem.EndTime <= challengeByJson.StartTime && hItem.CurrentState != DailyChallengeState.Completed)
            {
                StorageController.Instance.DCHistory.RemoveById(hItem.Id);
                return;
            }

            if (hItem.EndTime < DateTimeUtils.GetCurrentTime() && hItem.CurrentState != DailyChallengeState.Completed)
            {
                hItem.CurrentState = DailyChallengeState.Failed;
            }
            
            if (challengeByJson.EndTime > hItem.EndTime && hItem.CurrentState == DailyChallengeState.Failed)
            {
                StorageController.Instance.DCHistory.RemoveById(hItem.Id);
                return;
            }

            if (hItem.Match3LevelStarted)
            {
                challengeByJson.SubstractCurrentUnlockCount();
            }
        }
    }

    /// <summary>
    /// Forwards to the challenge set through SetCurrentPlayingChallenge; without one the call has
    /// no effect.
    /// </summary>
    public void StartMatch3Level(bool isStarted)
    {
        if(currentPlayingDailyChallenge != null)
        {
            currentPlayingDailyChallenge.StartMatch3Level(isStarted);
        }
    }

    /// <summary>
    /// Applies unlock counts keyed by id. An id not yet loaded gets an empty DailyChallenge created
    /// to receive its count.
    /// </summary>
    internal void ApplyProgress(Dictionary<string, int> _cachedDailyChallenges)
    {
        if (_cachedDailyChallenges == null || this._challenges == null)
        {
            return;
        }

        foreach (KeyValuePair<string, int> p in _cachedDailyChallenges)
        {
            if (_challenges.ContainsKey(p.Key))
            {
                _challenges[p.Key].ApplyProgressMatch3UnlockCount(p.Value);                
            }
            else
            {
                _challenges.Add(p.Key, new DailyChallenge() );
                _challenges[p.Key].ApplyProgressMatch3UnlockCount(p.Value);

            }
        }
    }
}
