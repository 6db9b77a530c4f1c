/*
 * A way of taking real money (here the Facebook canvas payment) as IapController drives it: it is
 * initialised with the controller, builds the products from the store data and from special-offer
 * packs, and buys one; a completed payment comes back as IapController.OnProductPurchased.
 */
using SimpleJSON;

public interface IPaymentSystem
{
    void InitializePaymentSystem(IapController iapController);

    bool IsInitialized();

    void BuyProduct(IAPProduct iapProduct);

    bool IsRestorePurchasesRequired();

    void RestorePurchases();

    IAPProduct CreateProductByStoreData(JSONNode jsonClass);

    IAPProduct CreateProductBySpecialOffer(ISpecialOfferProduct specialOfferProduct);
}
