using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class KickedFromArena : Message
    {
        [JsonConstructor]
        public KickedFromArena(ReasonType reason, ArenaType arena)
        {
            Reason = reason;
            Arena = arena;
        }

        #region Json-properties

        [JsonProperty] public ReasonType Reason { get; private set; }
        [JsonProperty] public ArenaType Arena { get; private set; }

        #endregion

        #region Nested

        public enum ReasonType
        {
            UnsupportedConfigs,
            InternalError,
            UnsupportedArena,
            NotEnoughLifes,
            EventIdIsNotValid,
            NotEnoughAttempts
        }
        #endregion
    }
}
