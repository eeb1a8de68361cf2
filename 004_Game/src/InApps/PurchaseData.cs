/*
 * Holds the state of a single in-app purchase: what is being bought, the store receipt, and
 * whether the store step and the server check have finished and succeeded. If a step fails, the
 * failure code and text are kept here.
 */
using UI.CurrencyStore;

namespace InApps
{
    public class PurchaseData
    {
        /// <summary>
        /// A value of -1 means the object was built from a product id rather than from a shop item.
        /// </summary>
        public int CurrencyToBuy = -1;
        public HardCurrencyItem Item;

        public PurchaseData(int currencyToBuy, HardCurrencyItem item)
        {
            CurrencyToBuy = currencyToBuy;
            Item = item;
        }

        public PurchaseData(string productId)
        {
            this.productId = productId;
        }

        public string Data { get; set; }

        public string productId;

        public bool IsAppStorePurchaseComplete;

        public bool IsAppStorePurchaseSuccessfull;

        public bool IsServerValidationComplete;

        public bool IsServerValidationSuccessfull;

        public string Receipt;

        public int FailureId;

        public string FailureString;
    }
}
