// Stand-in for OpenIAB's (OnePF) Purchase and Inventory records.
using System.Collections.Generic;

namespace OnePF
{
    public class Purchase
    {
        public string Sku { get; private set; }
        public string DeveloperPayload { get; private set; }

        public static Purchase CreateFromSku(string sku)
        {
            return CreateFromSku(sku, string.Empty);
        }

        public static Purchase CreateFromSku(string sku, string developerPayload)
        {
            Purchase purchase = new Purchase();
            purchase.Sku = sku;
            purchase.DeveloperPayload = developerPayload;
            return purchase;
        }

        public override string ToString()
        {
            return "SKU:" + Sku + ";payload:" + DeveloperPayload;
        }
    }

    /// <summary>
    /// Unlike OpenIAB's Inventory, built from the store's purchases and product details, this one
    /// keeps only the queried ids.
    /// </summary>
    public class Inventory
    {
        readonly List<string> skus;

        public Inventory(IEnumerable<string> queried)
        {
            skus = new List<string>(queried ?? new string[0]);
        }

        public override string ToString()
        {
            return "{purchases: [], skus: [" + string.Join(",", skus) + "]}";
        }
    }
}
