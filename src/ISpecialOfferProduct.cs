/*
 * A special-offer item sold for real money (an offer pack): what the payment system needs to make
 * a store product of it, and the product made for it once IapController has registered it.
 * IAPHistory records the product under the item's Id and OfferVersion.
 */
public interface ISpecialOfferProduct
{
    IAPProduct Product { get; set; }

    string Id { get; }

    int OfferVersion { get; }

    float PriceUSD { get; }

    RewardsList RewardsList { get; }

    string GetMobileStoreKey();
}
