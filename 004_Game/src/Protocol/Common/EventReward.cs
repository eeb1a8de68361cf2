/*
 * Server message reporting an event's outcome for the player: status, scores, place, and the gold,
 * diamond, glory, item ids and hero ids granted.
 */
using Newtonsoft.Json;

namespace Protocol.Common
{
    public sealed class EventReward : Message
    {
        /// <summary>
        /// YouGetReward is the only status for which HandlerEventReward resolves item and hero ids.
        /// </summary>
        public enum StatusType { YouGetReward, RewardIsNotDeserved, EventFailed };



        /// <summary>
        /// Diamond has no constructor parameter: it gets a value only from JSON through its
        /// JsonProperty setter, and otherwise stays 0.
        /// </summary>
        public EventReward(int eventId, StatusType status, long scores, long place, int gold, int glory, int[] items, int[] heroes)
        {
            EventId = eventId;
            Status = status;

            Scores = scores;
            Place = place;

            Gold = gold;
            Glory = glory;

            Items = items;
            Heroes = heroes;
        }



        [JsonProperty]
        public int EventId
        {
            get; private set;
        }

        [JsonProperty]
        public StatusType Status
        {
            get; private set;
        }

        [JsonProperty]
        public long Scores
        {
            get; private set;
        }

        [JsonProperty]
        public long Place
        {
            get; private set;
        }

        [JsonProperty]
        public int Gold
        {
            get; private set;
        }

        [JsonProperty]
        public int Diamond
        {
            get;
            private set;
        }

        [JsonProperty]
        public int Glory
        {
            get; private set;
        }

        [JsonProperty]
        public int[] Items
        {
            get; private set;
        }

        [JsonProperty]
        public int[] Heroes
        {
            get; private set;
        }
    }
}
