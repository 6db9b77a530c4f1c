/*
 * One real-money pack of a group offer, from an element of its "group" array:
 * {"id":"weekend_small","storeKey":"offer_pack_1","price":"1.99","rewards":[{"id","amount"}]}.
 * It becomes a store product when IapController registers it (IsInitialized), is bought through
 * IapController, and is sold out once IAPHistory holds it for this offer version.
 */
using System.Globalization;
using Assets.Scripts.Core;
using SimpleJSON;

public class SpecialOfferMiniPack : ISpecialOfferProduct
{
    public string Id { get; private set; }

    public string StoreKey { get; private set; }

    public float PriceUSD { get; private set; }

    public RewardsList RewardsList { get; private set; }

    public int OfferVersion { get; private set; }

    public IAPProduct Product { get; set; }

    public static SpecialOfferMiniPack CreateSpecialOfferByJSON(JSONNode json, int offerVersion)
    {
        return new SpecialOfferMiniPack
        {
            Id = json["id"],
            StoreKey = json["storeKey"],
            PriceUSD = float.Parse(json["price"], CultureInfo.InvariantCulture),
            RewardsList = new RewardsList(json["rewards"].AsArray),
            OfferVersion = offerVersion
        };
    }

    public bool IsInitialized()
    {
        return Product != null;
    }

    public bool IsSoldOut()
    {
        return StorageController.Instance.IAPHistory.IsProductPurchased(Product);
    }

    public void Buy()
    {
        MonoSingleton<IapController>.Instance.BuyProduct(Product);
    }

    public string GetLocalizedPriceText()
    {
        return "$" + PriceUSD.ToString("0.00", CultureInfo.InvariantCulture);
    }

    public string GetMobileStoreKey()
    {
        return StoreKey;
    }
}
