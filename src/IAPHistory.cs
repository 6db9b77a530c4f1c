/*
 * Keeps the player's purchase record and offer-view record in memory, each keyed by a string id.
 * Purchase entries merge repeat buys by adding counts and keeping the latest time and highest
 * offer version. Offer views keep the highest version seen per offer. A live purchase also adds
 * the money spent, refreshes the last purchase time from all entries, saves all progress and
 * refreshes ads. The first-launch time and last purchase time feed the count of days without a
 * purchase.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Core;

public class IAPHistory
{
    /// <summary>
    /// Set to the current time at construction; the setter only replaces it with a positive value.
    /// </summary>
    private int _firstLaunchUnixTime;

    /// <summary>
    /// Keyed by product history key; one entry per product, however many times it was bought.
    /// </summary>
    private Dictionary<string, IAPHistoryItem> _items = new Dictionary<string, IAPHistoryItem>();

    /// <summary>
    /// Keyed by offer id; one entry per offer, holding the highest version seen.
    /// </summary>
    private Dictionary<string, IAPHistoryViewedOffer> _viewedOffers = new Dictionary<string, IAPHistoryViewedOffer>();

    public float TotalMoneySpent { get; set; }

    /// <summary>
    /// Stays 0 until Recalculate finds at least one purchase entry.
    /// </summary>
    public int LastPurchaseUnixTime { get; private set; }

    public int FirstLaunchUnixTime
    {
        get
        {
            return _firstLaunchUnixTime;
        }
        set
        {
            // A stored value of 0 or less is ignored, so the constructor's current time stays in
            // place.
            if (value > 0)
                _firstLaunchUnixTime = value;
        }
    }

    public IAPHistory()
    {
        _firstLaunchUnixTime = DateTimeUtils.GetCurrentTime();
    }

    /// <summary>
    /// Merges into an existing entry or creates one, but changes neither TotalMoneySpent nor
    /// LastPurchaseUnixTime; callers that restore entries this way must call Recalculate
    /// afterwards.
    /// </summary>
    public void AddNewPurchase(string productKey, int count, int lastTime, int offerVersion)
    {
        IAPHistoryItem iapHistoryItem;
        if (_items.TryGetValue(productKey, out iapHistoryItem))
        {
            iapHistoryItem.AddPurchase(count, lastTime, offerVersion);
        }
        else
        {
            _items.Add(productKey, new IAPHistoryItem(productKey, count, lastTime, offerVersion));
        }
    }

    /// <summary>
    /// Records one purchase at the current time, adds its money, refreshes LastPurchaseUnixTime,
    /// and then saves all progress, so the purchase is on disk before ads are updated.
    /// </summary>
    public void AddNewPurchase(string productKey, float moneySpent, int offerVersion)
    {
        AddNewPurchase(productKey, 1, DateTimeUtils.GetCurrentTime(), offerVersion);

        TotalMoneySpent += moneySpent;

        Recalculate();

        MonoSingleton<StorageController>.Instance.SaveAll(false);
        // Ads may not exist yet, so the refresh is skipped when it is null.
        if (MonoSingleton<GameController>.Instance.Ads != null)
            MonoSingleton<GameController>.Instance.Ads.UpdateAds();
    }

    public void AddOfferView(SpecialOffer offer)
    {
        AddOfferView(offer.Id, offer.OfferVersion);
    }

    public void AddOfferView(string offerId, int offerVersion)
    {
        // A repeat view never lowers the stored version: with version 3 stored, a view of version
        // 2 keeps 3.
        if (!_viewedOffers.ContainsKey(offerId))
            _viewedOffers.Add(offerId, new IAPHistoryViewedOffer(offerId, offerVersion));
        else
            _viewedOffers[offerId].OfferVersion = Mathf.Max( _viewedOffers[offerId].OfferVersion, offerVersion);
    }

    public bool IsOfferViewed(SpecialOffer offer)
    {
        return IsOfferViewed(offer.Id, offer.OfferVersion);
    }

    public bool IsOfferViewed(string offerId, int offerVersion)
    {
        // True when the stored version is at least the one asked for: with version 2 stored,
        // asking for 2 gives true and asking for 3 gives false.
        return _viewedOffers.ContainsKey(offerId) && !(_viewedOffers[offerId].OfferVersion < offerVersion);
    }

    public bool IsProductPurchased(IAPProduct product)
    {
        if (product == null)
        {
            return false;
        }

        IAPHistoryItem iapHistoryItem;
        // Any entry counts for an ordinary product, but an offer product also needs a stored
        // version at least equal to its own, so a newer offer version counts as not bought yet.
        return _items.TryGetValue(product.HistoryKey, out iapHistoryItem) && !(product.IsOfferProduct && iapHistoryItem.OfferVersion < product.OfferVersion);
    }

    public IEnumerable<IAPHistoryViewedOffer> GetViewedOffers()
    {
        return _viewedOffers.Values;
    }

    public IEnumerable<IAPHistoryItem> GetItems()
    {
        return _items.Values;
    }

    public int GetDaysWithoutPurchase()
    {
        // Counts from the later of the last purchase and the first launch, so a player who never
        // bought counts from install.
        int num = DateTimeUtils.GetCurrentTime() - Mathf.Max(LastPurchaseUnixTime, FirstLaunchUnixTime);

        // Whole days only: 200000 seconds is 2 days and 4 remaining hours, giving 2; zero or
        // negative gaps give 0.
        if (num > 0)
            return new TimeSpan(0, 0, num).Days;

        return 0;
    }

    public bool IsSpender()
    {
        // Any recorded entry counts, even with TotalMoneySpent at 0.
        return _items.Count > 0;
    }

    public void Recalculate()
    {
        // Max over an empty dictionary would throw, so with no entries the old value is kept.
        if (_items.Count > 0)
            LastPurchaseUnixTime = _items.Max(x => x.Value.LastPurchaseUnixTime);
    }

    public int GetTotalMoneySpentCeil()
    {
        // Rounds any fraction up, e.g. 4.99 gives 5.
        return Mathf.CeilToInt(TotalMoneySpent);
    }

    public class IAPHistoryItem
    {
        public string ProductKey { get; private set; }

        public int PurchaseCount { get; private set; }

        public int LastPurchaseUnixTime { get; private set; }

        public int OfferVersion { get; private set; }

        public IAPHistoryItem(string key, int count, int lasttime, int offerVersion)
        {
            ProductKey = key;
            PurchaseCount = count;
            LastPurchaseUnixTime = lasttime;
            OfferVersion = offerVersion;
        }

        /// <summary>
        /// Counts add up, but time and version take the maximum, so merging an older record never
        /// moves them backwards.
        /// </summary>
        public void AddPurchase(int count, int lastTime, int offerVersion)
        {
            PurchaseCount += count;
            LastPurchaseUnixTime = Mathf.Max(lastTime, LastPurchaseUnixTime);
            OfferVersion = Mathf.Max(OfferVersion, offerVersion);
        }
    }

    public class IAPHistoryViewedOffer
    {
        public string Id { get; private set; }

        public int OfferVersion { get; set; }

        public IAPHistoryViewedOffer(string id, int offerVersion)
        {
            Id = id;
            OfferVersion = offerVersion;
        }
    }
}
