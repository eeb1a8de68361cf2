// Stand-in for the OpenIAB (OnePF) billing plugin's OpenIAB entry points. It answers through
// OpenIABEventManager as a store where the player never pays: billing is supported, a query lists each
// requested sku with no price and no purchases, every purchase ends cancelled by the user, and with no
// purchases there is nothing to consume or restore.
using System.Linq;

namespace OnePF
{
    public static class OpenIAB
    {
        // Google Play's billing response code for "user canceled".
        private const int BILLING_USER_CANCELED = 1;
        private const string USER_CANCELED = "User canceled: no payment is made here";

        public static void enableDebugLogging(bool enabled)
        {
        }

        public static void init(Options options)
        {
            OpenIABEventManager.RaiseBillingSupported();
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
        }

        public static void queryInventory(string[] skus)
        {
            var inventory = new Inventory();
            foreach (var sku in skus.Distinct())
            {
                var details = new JSON();
                details["sku"] = sku;
                inventory.AddSkuDetails(new SkuDetails(details.serialized));
            }
            OpenIABEventManager.RaiseQueryInventorySucceeded(inventory);
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            OpenIABEventManager.RaisePurchaseFailed(BILLING_USER_CANCELED, USER_CANCELED);
        }

        public static void consumeProduct(Purchase purchase)
        {
            OpenIABEventManager.RaiseConsumePurchaseFailed("Item not owned");
        }

        public static void restoreTransactions()
        {
            OpenIABEventManager.RaiseRestoreSucceeded();
        }
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }
}
