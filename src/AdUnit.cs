/*
 * Describes one rewarded-video ad unit built from the server's JSON: the purchase-history ranges
 * it targets, the locations it may be shown at, and the reward and view cap for each location.
 * AdsController asks IsAvailable for each unit, then calls ReceiveRewardOnLocation after a view,
 * which counts the view and grants that location's reward. View counts live only on this object,
 * so caps apply for as long as the unit is held in memory.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Server;
using Assets.Scripts.Core;
using SimpleJSON;

public class AdUnit
{
    // units data
    public string Id { get; private set; }
    /// <summary>
    /// Bounds on days since the last purchase. A value of 0 disables that side of the range.
    /// </summary>
    public int DaysWithoutPurchaseMin { get; private set; }
    public int DaysWithoutPurchaseMax { get; private set; }
    /// <summary>
    /// Bounds on total money spent, compared against the rounded-up total from IAP history. A value
    /// of 0 disables that side of the range.
    /// </summary>
    public int WastedMoneyMin { get; private set; }
    public int WastedMoneyMax { get; private set; }
    /// <summary>
    /// Parsed from the JSON but not used by IsAvailable.
    /// </summary>
    public int LivesRequestsMin { get; private set; }
    public int LivesRequestsMax { get; private set; }

    // locations
    public AdLocation LocationFlags { get; private set; }

    // "always" reward data
    public BaseReward AlwaysReward { get; private set; }
    /// <summary>
    /// Maximum number of rewarded views at the default location; 0 means there is no limit.
    /// </summary>
    public int AlwaysCap { get; private set; }
    public int AlwaysViews { get; private set; }

    // "lives" reward data
    public BaseReward NoLivesReward { get; private set; }
    /// <summary>
    /// Maximum number of views at the no-lives location; 0 means there is no limit.
    /// </summary>
    public int NoLivesCap { get; private set; }
    public int NoLivesViews { get; private set; }

    /// <summary>
    /// Never returns null. Missing numeric fields read as 0, which turns the matching limit off.
    /// </summary>
    public static AdUnit CreateAdUnitByJSON(JSONNode json)
    {
        string id = (string) json["id"];

        AdUnit unit = new AdUnit();
        unit.Id = id;
        unit.DaysWithoutPurchaseMin = json["dwpMin"].AsInt;
        unit.DaysWithoutPurchaseMax = json["dwpMax"].AsInt;
        unit.WastedMoneyMin = json["wastedMin"].AsInt;
        unit.WastedMoneyMax = json["wastedMax"].AsInt;
        unit.LivesRequestsMin = json["lrMin"].AsInt;
        unit.LivesRequestsMax = json["lrMax"].AsInt;

        // An "always" section whose reward is known enables the default location and takes its
        // reward and cap from that section.
        if (json["always"] != null && unit.AddRewardByJSON(json["always"]["reward"]))
        {
            unit.LocationFlags |= AdLocation.Default;
            unit.AlwaysCap = json["always"]["cap"].AsInt;
        }

        if (json["lives"] != null)
        {
            unit.LocationFlags |= AdLocation.NoLives;
            // The no-lives reward is always one life refill; the JSON for this section supplies
            // only the cap.
            unit.NoLivesReward = new OneLiveRefillReward(1);
            unit.NoLivesCap = json["lives"]["cap"].AsInt;
        }

        return unit;
    }
    
    public bool IsAvailable(AdLocation location)
    {
        // Location is a flags value, so a unit enabled for both locations passes this check for
        // either one.
        if ((LocationFlags & location) == 0)
        {
            return false;
        }

        if (!CheckDaysWithoutPurchase())
        {
            return false;
        }
        if (!CheckWastedMoney())
        {
            return false;
        }

        if (!CheckCap(location))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns 0 unless the default-location reward is a CoinsReward.
    /// </summary>
    public int GetCoinsAmount()
    {
        CoinsReward reward = AlwaysReward as CoinsReward;
        return (reward != null) ? reward.GetAmount() : 0;
    }
    
    public void ReceiveRewardOnLocation(AdLocation location)
    {
        switch (location)
        {
            case AdLocation.Default:
                // The view is counted before the reward is granted, so the next CheckCap call
                // already sees it.
                AlwaysViews++;
                AlwaysReward.ReceiveReward();
                break;
            case AdLocation.NoLives:
                NoLivesViews++;
                NoLivesReward.ReceiveReward();
                break;
        }
    }

    private bool AddRewardByJSON(JSONNode json)
    {
        string type = (string) json["type"];

        // An unknown type leaves AlwaysReward unset, and the method then returns false; the caller
        // then leaves the default location off.
        switch (type)
        {
            case "dress":
                AlwaysReward = new DressReward((string) json["dress"]);
                break;
            case "animal":
                AlwaysReward = new AnimalReward((string) json["animal"]);
                break;
            case "coins":
                AlwaysReward = new CoinsReward(json["coins"].AsInt);
                break;
            case "boosts":
                AlwaysReward = new BoostsPackReward(ParseBoosterRewards(json["boosts"]));
                break;
            case "map":
                AlwaysReward = new BuildingReward((string)json["map"]);
                break;

            case "fy":
                AlwaysReward = new FYCurrencyReward(json["fy"].AsInt);
                break;

            case "customization":
                AlwaysReward = new CustomizationReward((string)json["object"], (string)json["customization"]);
                break;
        }

        return AlwaysReward != null;
    }
    
    private List<BoosterReward> ParseBoosterRewards(JSONNode json)
    {
        List<BoosterReward> rewards = new List<BoosterReward>();

        // Entries with an unrecognised id are skipped, so the pack can come out smaller than the
        // JSON list or empty.
        for(int i = 0; i < json.Count; i++)
        {
            int amount = json[i]["amount"].AsInt;
            switch((string) json[i]["id"])
            {
                case "lightning":
                    rewards.Add(new BoosterReward(BoosterType.Lightning, amount));
                    break;
                case "hammer":
                    rewards.Add(new BoosterReward(BoosterType.Hammer, amount));
                    break;
                case "twobombs":
                    rewards.Add(new BoosterReward(BoosterType.TwoBombs, amount));
                    break;
                case "dynamiteandlightning":
                    rewards.Add(new BoosterReward(BoosterType.DynamiteAndLightning, amount));
                    break;
            }
        }

        return rewards;
    }

    private bool CheckDaysWithoutPurchase()
    {
        var daysWithoutPurchase = StorageController.Instance.IAPHistory.GetDaysWithoutPurchase();
        // With a minimum of 3 and a maximum of 0, a player 5 days past their last purchase passes,
        // and one at 2 days fails.
        if (DaysWithoutPurchaseMin > 0 && StorageController.Instance.IAPHistory.GetDaysWithoutPurchase() < DaysWithoutPurchaseMin)
        {
            return false;
        }
        if (DaysWithoutPurchaseMax > 0 && StorageController.Instance.IAPHistory.GetDaysWithoutPurchase() > DaysWithoutPurchaseMax)
        {
            return false;
        }

        return true;
    }

    private bool CheckWastedMoney()
    {
        if (WastedMoneyMin > 0 && StorageController.Instance.IAPHistory.GetTotalMoneySpentCeil() < WastedMoneyMin)
        {
            return false;
        }
        if (WastedMoneyMax > 0 && StorageController.Instance.IAPHistory.GetTotalMoneySpentCeil() > WastedMoneyMax)
        {
            return false;
        }

        return true;
    }

    private bool CheckCap(AdLocation location)
    {
        switch (location)
        {
            case AdLocation.Default:
                // With a cap of 3, the unit is available after 0, 1 or 2 views and stops after the
                // third.
                return AlwaysCap == 0 || AlwaysCap > AlwaysViews;
            case AdLocation.NoLives:
                return NoLivesCap == 0 || NoLivesCap > NoLivesViews;
            default:
                return true;
        }
    }
}
