// Stand-in for OpenIAB (OnePF in-app billing): no store is reached; purchases answer unpaid unless PayPurchases is set.
using UnityEngine;

namespace OnePF
{
    public static class OpenIAB
    {
        // Whether the store pays purchases. Stays false; only a test's own call sets it.
        public static bool PayPurchases { get; set; }

        static bool initialized;

        // No store is reached, so a product keeps its own id.
        public static void mapSku(string sku, string storeName, string storeSku)
        {
        }

        public static void init(Options options)
        {
            initialized = true;
            Debug.Log("OpenIAB init: " + string.Join(",", options.availableStoreNames ?? new string[0]));
            OpenIABEventManager.RaiseBillingSupported();
        }

        public static void queryInventory(string[] skus)
        {
            if (!initialized)
            {
                OpenIABEventManager.RaiseQueryInventoryFailed("Billing is not initialized");
                return;
            }
            OpenIABEventManager.RaiseQueryInventorySucceeded(new Inventory(skus));
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!initialized)
            {
                OpenIABEventManager.RaisePurchaseFailed(-1, "Billing is not initialized");
                return;
            }
            if (!PayPurchases)
            {
                OpenIABEventManager.RaisePurchaseFailed(-1005, "User canceled: " + sku);
                return;
            }
            Purchase purchase = Purchase.CreateFromSku(sku, developerPayload);
            OpenIABEventManager.RaisePurchaseSucceeded(purchase);
        }

        public static void consumeProduct(Purchase purchase)
        {
            OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase);
        }
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }
}
