// Stand-in for Unity IAP's product types (UnityEngine.Purchasing), see DESIGN.md.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// ProductType has only Consumable here, while Unity IAP also has NonConsumable and
    /// Subscription.
    /// </summary>
    public enum ProductType
    {
        Consumable
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    // Prices are those of Unity IAP's fake store.
    public class ProductMetadata
    {
        public string localizedPriceString { get { return "$0.01"; } }
        public string isoCurrencyCode { get { return "USD"; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        public override string ToString()
        {
            return definition.id;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> m_products = new List<Product>();

        internal void Add(ProductDefinition definition)
        {
            if (WithID(definition.id) == null) m_products.Add(new Product(definition));
        }

        public Product[] all
        {
            get { return m_products.ToArray(); }
        }

        public Product WithID(string id)
        {
            return m_products.Find(p => p.definition.id == id);
        }
    }
}
