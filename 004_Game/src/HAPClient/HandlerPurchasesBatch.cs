/*
 * Passes the purchases in a server PurchasesBatch straight to
 * InApps.Store.ReceivedPurchasesFromServer, with no checks here.
 */
namespace HAPClient
{
    using Protocol;
    using Protocol.Progress;


    [Handle(typeof(PurchasesBatch))]
    internal static class HandlerPurchasesBatch
    {
        [HandleMethod(HandleMethodAttribute.Parameter.Message)]
        private static void Handle(PurchasesBatch message)
        {
            InApps.Store.ReceivedPurchasesFromServer(message.Purchases);
        }
    }
}
