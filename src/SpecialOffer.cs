/*
 * One special offer read from the SpecialOffers data. CreateSpecialOfferByJSON picks the kind by
 * its "priceType" (CurrencyTypeExtensions): "coins" gives a GameSpecialOffer, "group" a
 * CombinedSpecialOffer of real-money packs, "$" an IAPSpecialOffer. Common fields: "id",
 * "version" (a new version counts as a new offer in IAPHistory), "rewards" ([{"id","amount"}]),
 * "percent" (the discount label), "locations" (names of SpecialOfferLocation, Default when absent)
 * and the unix times "start" and "end" (0: no limit); an offer with an end is timed.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using Stores;

public abstract class SpecialOffer
{
    public string Id { get; private set; }

    public int OfferVersion { get; private set; }

    public RewardsList RewardsList { get; private set; }

    public int StartTime { get; private set; }

    public int EndTime { get; private set; }

    private string _percentText;
    private List<SpecialOfferLocation> _locations = new List<SpecialOfferLocation>();

    public static SpecialOffer CreateSpecialOfferByJSON(JSONNode json)
    {
        SpecialOffer offer;
        switch (CurrencyTypeExtensions.GetCurrencyType(json["priceType"]))
        {
            case CurrencyType.GameMoney:
                offer = new GameSpecialOffer();
                break;
            case CurrencyType.Group:
                offer = new CombinedSpecialOffer();
                break;
            default:
                offer = new IAPSpecialOffer();
                break;
        }
        offer.InitByJSON(json);
        return offer;
    }

    protected virtual void InitByJSON(JSONNode json)
    {
        Id = json["id"];
        OfferVersion = json["version"].AsInt;
        StartTime = json["start"].AsInt;
        EndTime = json["end"].AsInt;
        string percent = json["percent"];
        _percentText = percent ?? string.Empty;

        JSONArray rewards = json["rewards"].AsArray;
        if (rewards != null)
        {
            RewardsList = new RewardsList(rewards);
        }

        JSONArray locations = json["locations"].AsArray;
        if (locations == null)
        {
            _locations.Add(SpecialOfferLocation.Default);
        }
        else
        {
            for (int i = 0; i < locations.Count; i++)
            {
                _locations.Add((SpecialOfferLocation)Enum.Parse(typeof(SpecialOfferLocation), locations[i], true));
            }
        }
    }

    public virtual string GetPercentText()
    {
        return _percentText;
    }

    public virtual string GetLocalizedOldPriceText()
    {
        return string.Empty;
    }

    public virtual string GetLocalizedNewPriceText()
    {
        return string.Empty;
    }

    public abstract void Use();

    public virtual bool IsAvailableOnLocation(SpecialOfferLocation location)
    {
        return _locations.Contains(location) && IsActiveNow();
    }

    public bool IsTimedOffer()
    {
        return EndTime > 0;
    }

    /// <summary>
    /// True between the start and the end time.
    /// </summary>
    public bool IsActiveNow()
    {
        int now = DateTimeUtils.GetCurrentTime();
        return (StartTime == 0 || now >= StartTime) && (EndTime == 0 || now < EndTime);
    }
}
