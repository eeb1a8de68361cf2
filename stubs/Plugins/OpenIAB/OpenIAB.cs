// Stand-in for the OpenIAB (OnePF) billing plugin's OpenIAB entry points. No store can be reached
// here, so billing is never supported: every request answers through OpenIABEventManager with its
// failure event, and no purchase ever succeeds.
namespace OnePF
{
    public static class OpenIAB
    {
        // Google Play's billing response code for "billing unavailable".
        private const int BILLING_UNAVAILABLE = 3;
        private const string NOT_SUPPORTED = "Billing not supported: no billing service on this device";

        public static void enableDebugLogging(bool enabled)
        {
        }

        public static void init(Options options)
        {
            OpenIABEventManager.RaiseBillingNotSupported(NOT_SUPPORTED);
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
        }

        public static void queryInventory(string[] skus)
        {
            OpenIABEventManager.RaiseQueryInventoryFailed(NOT_SUPPORTED);
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            OpenIABEventManager.RaisePurchaseFailed(BILLING_UNAVAILABLE, NOT_SUPPORTED);
        }

        public static void consumeProduct(Purchase purchase)
        {
            OpenIABEventManager.RaiseConsumePurchaseFailed(NOT_SUPPORTED);
        }

        public static void restoreTransactions()
        {
            OpenIABEventManager.RaiseRestoreFailed(NOT_SUPPORTED);
        }
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }
}
