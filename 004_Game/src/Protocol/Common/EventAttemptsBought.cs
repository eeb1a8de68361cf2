/*
 * Client request to buy event attempts for one arena, paid by ads or by in-app purchase; it always
 * asks for a response.
 */
using Newtonsoft.Json;

namespace Protocol.Common
{
    public sealed class EventAttemptsBought : Message
    {
        /// <summary>
        /// Ads starts at 1, so the default value 0 matches no member.
        /// </summary>
        public enum PurchaseMethodType { Ads = 1, InAppPurchase, };



        [JsonConstructor]
        public EventAttemptsBought(ArenaType arena, PurchaseMethodType purchaseMethod)
        {
            Arena = arena;
            PurchaseMethod = purchaseMethod;

            NeedResponse = true;
        }



        [JsonProperty]
        public ArenaType Arena
        {
            get; private set;
        }



        /// <summary> Способ покупки </summary>
        [JsonProperty]
        public PurchaseMethodType PurchaseMethod
        {
            get; private set;
        }
    }
}
