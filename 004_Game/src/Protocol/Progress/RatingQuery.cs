/*
 * Rating query that extends the progress and config base. The rating-type constructor stores -1 as
 * EventId, while the event constructor fixes Rating to Event; for example, new RatingQuery(7, p,
 * c) gives Rating Event and EventId 7.
 */
using Newtonsoft.Json;
using Protocol.Common;

namespace Protocol.Progress
{
    public sealed class RatingQuery : BaseProgressQuery
    {
        /// <summary>
        /// This is also the deserialization entry point: Json.NET writes EventId from the JSON
        /// after this constructor runs, replacing the -1.
        /// </summary>
        [JsonConstructor]
        public RatingQuery(RatingType rating,
            SynchronizeProgress progress,
            SynchronizeConfigs configs) : base(progress, configs)
        {
            Rating = rating;
            this.EventId = -1;
        }

        public RatingQuery(int eventId,
            SynchronizeProgress progress,
            SynchronizeConfigs configs) : base(progress, configs)
        {
            Rating = RatingType.Event;
            EventId = eventId;
        }

        #region Json-properties

        [JsonProperty]
        public RatingType Rating {get; private set;}

        [JsonProperty]
        public int EventId {get; private set;}

        #endregion

        #region Nested

        public enum RatingType : byte
        {
            PvP,    // battle rating
            Event   // event rating
        }

        #endregion
    }
}
