/*
 * One thing sold for real money: its store key, its price in USD, the rewards it grants, and the
 * key and offer version under which IAPHistory records it. A store product comes from an entry of
 * StoreProductsData, {"key":"coins_pack_1","price":"0.99","rewards":[{"id":"Coins","amount":"100"}]};
 * an offer product from a special-offer pack, recorded under the pack's own id and offer version.
 */
using System.Globalization;
using SimpleJSON;

public abstract class IAPProduct
{
    public string Key { get; private set; }

    public float PriceUSD { get; private set; }

    public RewardsList Rewards { get; private set; }

    public string HistoryKey { get; private set; }

    public bool IsOfferProduct { get; private set; }

    public int OfferVersion { get; private set; }

    protected IAPProduct(JSONNode json)
    {
        Key = json["key"];
        PriceUSD = float.Parse(json["price"], CultureInfo.InvariantCulture);
        Rewards = new RewardsList(json["rewards"].AsArray);
        HistoryKey = Key;
    }

    protected IAPProduct(ISpecialOfferProduct specialOfferProduct)
    {
        Key = specialOfferProduct.GetMobileStoreKey();
        PriceUSD = specialOfferProduct.PriceUSD;
        Rewards = specialOfferProduct.RewardsList;
        HistoryKey = specialOfferProduct.Id;
        IsOfferProduct = true;
        OfferVersion = specialOfferProduct.OfferVersion;
    }

    public override string ToString()
    {
        return Key;
    }
}
