/*
 * Sets FBKey, which names Facebook payment pages, to Key for store data or to a special offer's
 * mobile store key.
 */
using SimpleJSON;

public class FBProduct : IAPProduct
{
    public string FBKey { get; set; }
    
    public FBProduct(JSONNode jsonClass) : base(jsonClass)
    {
        FBKey = Key;
    }
    
    public FBProduct(ISpecialOfferProduct specialOfferProduct) : base(specialOfferProduct)
    {
        FBKey = specialOfferProduct.GetMobileStoreKey();
    }
}
