/*
 * Manages rewarded-video ads. Construction creates the ad provider and requests the active ad
 * units from the server. The response is parsed into AdUnits keyed by id, and the provider is
 * initialised only when at least one unit arrives. Callers check IsAdAvailable, then call ShowAd,
 * which records the unit and location that OnAdViewed later rewards. Every load or view ends with
 * UpdateAds notifying the open windows.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.Server;

using SimpleJSON;



public class AdsController
{
    public IAdsProvider CurrentAdsProvider { get; private set; }

    /// <summary>
    /// Set by ShowAd and cleared by OnAdViewed, so only one pending view is tracked at a time.
    /// </summary>
    public AdUnit CurrentUnit { get; private set; }

    public AdLocation CurrentLocation { get; private set; }

    private Dictionary<string, AdUnit> _units = new Dictionary<string, AdUnit>();
    
    /// <summary>
    /// A single event object is reused for every notification.
    /// </summary>
    private UIEventsArgs _cachedUIEventAtgs = new UIEventsArgs() { eventType = UIEventType.AdsUpdated };

    public AdsController()
    {
        // Units are requested only if a provider was created.
        CurrentAdsProvider = MonoSingleton<SuperSonicAdsProvider>.CreateInstance(true);
        if (CurrentAdsProvider != null)
        {
            LoadActiveAdUnitsFromServer();
        }
    }

    public bool IsAdAvailable(AdLocation location)
    {
        // Requires both a ready provider and at least one unit that passes its own checks for the
        // location.
        return IsProviderReady() && GetAvailableUnit(location) != null;
    }

    public bool IsAdAvailable(AdLocation location, out AdUnit unit)
    {
        unit = null;
        if (IsProviderReady())
        {
            unit = GetAvailableUnit(location);
            return unit != null;
        }

        return false;
    }

    public void LoadActiveAdUnitsFromServer()
    {
        Server.Instance.GetAdvertising(OnGotAdvertising);
    }
    
    public void ShowAd(AdUnit unit, AdLocation location)
    {
        CurrentUnit = unit;
        CurrentLocation = location;
        CurrentAdsProvider.ShowAdvertising(AdType.RewardedVideo);
    }

    public void OnAdViewed()
    {
        // If no unit is pending, nothing is granted and windows are still refreshed.
        if (CurrentUnit != null)
        {
            CurrentUnit.ReceiveRewardOnLocation(CurrentLocation);

            CurrentUnit = null;
            CurrentLocation = AdLocation.None;
        }
        UpdateAds();
    }
    
    public void UpdateAds()
    {
        UIMainController.Instance.NotifyActiveWindows(_cachedUIEventAtgs);
    }

    private AdUnit GetAvailableUnit(AdLocation location)
    {
        if (_units == null)
        {
            return null;
        }

        // Returns the first unit, in dictionary enumeration order, that passes IsAvailable.
        return _units.Values.FirstOrDefault(x => x.IsAvailable(location));
    }
    
    private bool IsProviderReady()
    {
        return CurrentAdsProvider != null && CurrentAdsProvider.IsAdAvailable(AdType.RewardedVideo);
    }
    
    private void OnGotAdvertising(bool success, string resp)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log(resp);
        }
            
        if (success)
        {
            try
            {
                // Parse errors are logged and swallowed. Units added before the failure stay, so a
                // duplicate id or a missing "data" array leaves a partial or empty set.
                AddUnitsByJson(resp);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

            // The provider is initialised only after a successful response that produced at least
            // one unit.
            if (CurrentAdsProvider != null && _units.Count > 0)
            {
                CurrentAdsProvider.InitializeProvider();
            }
        }
        // Windows are refreshed whether or not the request succeeded.
        UpdateAds();
    }
    
    private void AddUnitsByJson(string jsonString)
    {
        // Replaces the whole set, so units from an earlier response and their view counts are
        // discarded.
        _units = new Dictionary<string, AdUnit>();

        var jsonData = JSONNode.Parse(jsonString);
        var jsonUnits = jsonData["data"] as JSONArray;

        for (int n = 0; n < jsonUnits.Count; n++)
        {
            AdUnit unit = AdUnit.CreateAdUnitByJSON(jsonUnits[n]);
            if (unit != null)
            {    
                // Dictionary.Add throws on a repeated id, which stops parsing of the remaining
                // units.
                _units.Add(unit.Id, unit);
              Debug.Log(unit.LocationFlags);
            }
        }
    }
}
