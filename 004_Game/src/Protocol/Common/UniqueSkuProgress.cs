/*
 * Server message giving how many units of an event's limited-stock offer remain;
 * HandlerUniqueSkuProgress stores InStock in BankItem under the event id.
 */
using Newtonsoft.Json;

namespace Protocol.Common
{
    public sealed class UniqueSkuProgress : Message
    {
        [JsonConstructor]
        public UniqueSkuProgress(int eventId, long inStock)
        {
            EventId = eventId;
            InStock = inStock;
        }



        /// <summary> ID события. </summary>
        [JsonProperty]
        public int EventId
        {
            get; private set;
        }

        [JsonProperty]
        public long InStock
        {
            get; private set;
        }
    }
}
