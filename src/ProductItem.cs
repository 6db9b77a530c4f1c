/*
 * The older model of a real-money product, sold by FbPayments: its store key, its price in USD and
 * its rewards, read from an entry shaped like those of StoreProductsData
 * ({"key":..,"price":"0.99","rewards":[{"id":"Coins","amount":"100"}]}).
 */
using System.Globalization;
using SimpleJSON;

public class ProductItem
{
    public ProductData LocalProductData { get; private set; }

    public ProductItem(JSONNode json)
    {
        LocalProductData = new ProductData
        {
            ProductKey = json["key"],
            Price = float.Parse(json["price"], CultureInfo.InvariantCulture),
            RewardsList = new RewardsList(json["rewards"].AsArray)
        };
    }

    public class ProductData
    {
        public string ProductKey;
        public float Price;
        public RewardsList RewardsList;
    }
}
