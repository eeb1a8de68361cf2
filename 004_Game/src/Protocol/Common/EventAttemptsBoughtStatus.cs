/*
 * Result of an attempt purchase, echoing the arena and purchase method so the client can tell
 * which purchase it reports on.
 */
using Newtonsoft.Json;

namespace Protocol.Common
{
    public sealed class EventAttemptsBoughtStatus : Message
    {
        /// <summary>
        /// NotAvailable is value 0, so a reply that leaves the status out reads as NotAvailable.
        /// </summary>
        public enum StatusType { NotAvailable, Successfull, };



        [JsonConstructor]
        public EventAttemptsBoughtStatus(ArenaType arena, StatusType status, EventAttemptsBought.PurchaseMethodType purchaseMethod)
        {
            Arena = arena;
            Status = status;
            PurchaseMethod = purchaseMethod;
        }



        [JsonProperty]
        public ArenaType Arena
        {
            get; private set;
        }



        [JsonProperty]
        public StatusType Status
        {
            get; private set;
        }



        /// <summary> Способ покупки </summary>
        [JsonProperty]
        public EventAttemptsBought.PurchaseMethodType PurchaseMethod
        {
            get; private set;
        }
    }
}
