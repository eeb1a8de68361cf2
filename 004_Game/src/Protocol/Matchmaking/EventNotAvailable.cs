using System;
using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class EventNotAvailable : Message
    {
        [JsonConstructor]
        public EventNotAvailable(int eventId, ReasonType reason)
        {
            EventId = eventId;
            Reason = reason;
        }

        #region Json-properties

        [JsonProperty] public int EventId { get; private set; }
        [JsonProperty] public ReasonType Reason { get; private set; }

        #endregion

        #region Nested

        /// <summary>
        /// InternalError is 0: the client starts from it and adds a bit per failed condition.
        /// MinRank, MaxLevel and MinLevelSum are the names EventNotAvailableDialog reads for the
        /// Rank, Levels and HeroesLevelSum bits that EventInfoBlock sets.
        /// </summary>
        [Flags]
        public enum ReasonType
        {
            InternalError = 0,
            NoAttempts = 1 << 0,
            Heroes = 1 << 1,
            Rank = 1 << 2,
            Levels = 1 << 3,
            HeroesLevelSum = 1 << 4,
            Rarity = 1 << 5,
            MinRank = Rank,
            MaxLevel = Levels,
            MinLevelSum = HeroesLevelSum
        }
        #endregion
    }
}
