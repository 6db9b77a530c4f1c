// Stand-in for Unity IAP's product types (UnityEngine.Purchasing), as the analytics read them. There
// is no store here, so nothing is ever bought.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public string receipt { get; private set; }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode { get; private set; }

        public decimal localizedPrice { get; private set; }
    }
}
