/*
 * The products IapController sells, by store key; a special-offer pack with the key of an earlier
 * product takes its place.
 */
using System.Collections.Generic;
using System.Linq;

public class IAPProductsStorage
{
    private readonly Dictionary<string, IAPProduct> _products = new Dictionary<string, IAPProduct>();

    public void Add(IAPProduct product)
    {
        _products[product.Key] = product;
    }

    public IAPProduct GetProductByKey(string key)
    {
        IAPProduct product;
        return key != null && _products.TryGetValue(key, out product) ? product : null;
    }

    public FBProduct GetFbProductByFBKey(string fbKey)
    {
        return _products.Values.OfType<FBProduct>().FirstOrDefault(x => x.FBKey == fbKey);
    }
}
