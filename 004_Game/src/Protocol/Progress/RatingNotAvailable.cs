/*
 * Immutable message reporting that a rating could not be provided. Four constructors cover the PvP
 * or event case, each with either a reason code or an error text. The event constructors force
 * Rating to Event and keep the given id, and the others set EventId to -1. Only the constructors
 * that take error text fill InternalError, and they force Reason to InternalError.
 */
using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class RatingNotAvailable : Message
    {
        /// <summary>
        /// Json.NET uses this constructor and then assigns EventId and InternalError from the JSON,
        /// so the -1 and null set here are only defaults for absent fields.
        /// </summary>
        [JsonConstructor]
        public RatingNotAvailable(RatingQuery.RatingType rating, ReasonType reason)
        {
            Rating = rating;
            this.EventId = -1;
            Reason = reason;
            InternalError = null;
        }

        public RatingNotAvailable(RatingQuery.RatingType rating, string internalError)
        {
            Rating = rating;
            this.EventId = -1;
            Reason = ReasonType.InternalError;
            InternalError = internalError;
        }

        public RatingNotAvailable(int eventId, ReasonType reason)
        {
            Rating = RatingQuery.RatingType.Event;
            EventId = eventId;
            Reason = reason;
            InternalError = null;
        }

        public RatingNotAvailable(int eventId, string internalError)
        {
            Rating = RatingQuery.RatingType.Event;
            EventId = eventId;
            Reason = ReasonType.InternalError;
            InternalError = internalError;
        }

        #region Json-properties

        [JsonProperty]
        public RatingQuery.RatingType Rating { get; private set; }

        [JsonProperty]
        public int EventId { get; private set; }

        [JsonProperty]
        public ReasonType Reason { get; private set; }

        [JsonProperty]
        public string InternalError { get; private set; }

        #endregion

        #region Nested

        public enum ReasonType : byte
        {
            InternalError,
            InvalidEventId
        }

        #endregion
    }
}
