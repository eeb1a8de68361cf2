/*
 * Immutable message combining a reason code, an arena and an integer timer, all set once by the
 * marked constructor, which Json.NET also uses when reading it back.
 */
using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class EnqueuedInTheArena : Message
    {
        [JsonConstructor]
        public EnqueuedInTheArena(
            ReasonType reason,
            ArenaType arena,
            int timer)
        {
            Reason = reason;
            Arena = arena;
            Timer = timer;
        }

        #region Json-properties

        [JsonProperty] public ReasonType Reason { get; private set; }
        [JsonProperty] public ArenaType Arena { get; private set; }
        [JsonProperty] public int Timer { get; private set; }

        #endregion

        #region Nested

        /// <summary>
        /// Values run from 0 to 3 in declaration order, so the order must stay fixed wherever the
        /// numbers are stored or sent.
        /// </summary>
        public enum ReasonType
        {
            EnterTheArena,
            PlayerRefused,
            EnemyRefused,
            InternalError
        }
        #endregion
    }
}
