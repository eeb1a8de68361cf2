/*
 * Acknowledgement naming an event whose reward the player already has; HandlerEventReward returns
 * it for a repeated reward.
 */
using Newtonsoft.Json;

namespace Protocol.Common
{
    public sealed class EventRewardReceived : Message
    {
        [JsonConstructor]
        public EventRewardReceived(int eventId)
        {
            EventId = eventId;
        }



        [JsonProperty]
        public int EventId
        {
            get;
            private set;
        }
    }
}
