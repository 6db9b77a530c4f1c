/*
 * A special offer sold for real money ("priceType":"$"): one store product with its own store key,
 * "storeKey", the USD prices "previousPrice" and "price", and the offer's rewards. Use buys it
 * through IapController; it is no longer offered once IAPHistory holds it for this offer version.
 */
using System.Globalization;
using Assets.Scripts.Core;
using SimpleJSON;

public class IAPSpecialOffer : SpecialOffer, ISpecialOfferProduct
{
    public string StoreKey { get; private set; }

    public float PreviousPriceUSD { get; private set; }

    public float PriceUSD { get; private set; }

    public IAPProduct Product { get; set; }

    protected override void InitByJSON(JSONNode json)
    {
        base.InitByJSON(json);
        StoreKey = json["storeKey"];
        PreviousPriceUSD = float.Parse(json["previousPrice"], CultureInfo.InvariantCulture);
        PriceUSD = float.Parse(json["price"], CultureInfo.InvariantCulture);
    }

    public override string GetLocalizedOldPriceText()
    {
        return "$" + PreviousPriceUSD.ToString("0.00", CultureInfo.InvariantCulture);
    }

    public override string GetLocalizedNewPriceText()
    {
        return "$" + PriceUSD.ToString("0.00", CultureInfo.InvariantCulture);
    }

    public override void Use()
    {
        MonoSingleton<IapController>.Instance.BuyProduct(Product);
    }

    public override bool IsAvailableOnLocation(SpecialOfferLocation location)
    {
        return base.IsAvailableOnLocation(location) && Product != null
            && !StorageController.Instance.IAPHistory.IsProductPurchased(Product);
    }

    public string GetMobileStoreKey()
    {
        return StoreKey;
    }
}
