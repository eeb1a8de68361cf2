using Newtonsoft.Json;

namespace Protocol.Progress
{
    /// <summary>
    /// One store purchase as the client keeps it and the server validates it: the client saves it,
    /// the server answers with the validation result, and the client marks it delivered, then
    /// consumed.
    /// </summary>
    public sealed class Purchase
    {
        [JsonConstructor]
        public Purchase(
            string purchaseId,
            string productSku,
            ClientStoreType store,
            Status currentStatus,
            ValidationResult currentValidationResult,
            string token,
            string signature,
            double price)
        {
            PurchaseId = purchaseId;
            ProductSku = productSku;
            Store = store;
            CurrentStatus = currentStatus;
            CurrentValidationResult = currentValidationResult;
            Token = token;
            Signature = signature;
            Price = price;
        }

        public void ChangeStatusTo(Status status)
        {
            CurrentStatus = status;
        }

        public override string ToString()
        {
            return string.Format("{0} sku: {1} status: {2} validation: {3}", PurchaseId, ProductSku, CurrentStatus, CurrentValidationResult);
        }

        #region Json-properties

        [JsonProperty]
        public string PurchaseId { get; private set; }

        [JsonProperty]
        public string ProductSku { get; private set; }

        [JsonProperty]
        public ClientStoreType Store { get; private set; }

        [JsonProperty]
        public Status CurrentStatus { get; private set; }

        [JsonProperty]
        public ValidationResult CurrentValidationResult { get; private set; }

        [JsonProperty]
        public string Token { get; private set; }

        [JsonProperty]
        public string Signature { get; private set; }

        /// <summary> Price in USD, as the client converted it. </summary>
        [JsonProperty]
        public double Price { get; private set; }

        #endregion

        #region Nested

        public enum Status
        {
            SavedOnClient,
            Validated,
            DeliveredToClient,
            ConsumedOnClient
        }

        public enum ValidationResult
        {
            Unknown,
            Invalid,
            Valid
        }
        #endregion
    }
}
