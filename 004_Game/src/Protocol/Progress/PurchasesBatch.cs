using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class PurchasesBatch : Message
    {
        [JsonConstructor]
        public PurchasesBatch(Purchase[] purchases)
        {
            Purchases = purchases;
        }

        #region Json-properties

        [JsonProperty]
        public Purchase[] Purchases { get; private set; }

        #endregion
    }
}
