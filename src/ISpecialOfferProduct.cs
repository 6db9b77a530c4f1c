/*
 * A special-offer item sold for real money (an offer pack): what the payment system needs to make
 * a store product of it, and the product made for it once IapController has registered it.
 */
public interface ISpecialOfferProduct
{
    IAPProduct Product { get; set; }

    string GetMobileStoreKey();

    string GetHistoryKey();

    int GetOfferVersion();

    float GetPriceUSD();

    RewardsList GetRewardsList();
}
