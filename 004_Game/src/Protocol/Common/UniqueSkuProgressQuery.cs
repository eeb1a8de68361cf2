/*
 * Client request for the state of one event's limited-stock offer, always marked as needing a
 * response.
 */
using Newtonsoft.Json;
using Protocol.Common;

namespace Protocol.Common
{
    public sealed class UniqueSkuProgressQuery : Message
    {
        [JsonConstructor]
        public UniqueSkuProgressQuery(int eventId)
        {
            EventId = eventId;

            // Обязательный запрос
            NeedResponse = true;
        }



        [JsonProperty]
        public int EventId
        {
            get; private set;
        }
    }
}
