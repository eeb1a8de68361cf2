/*
 * Immutable message pairing an arena with a reason code; Json.NET deserializes it through the
 * marked constructor, binding parameters to the properties by name.
 */
using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class CanNotSkipEnemy : Message
    {
        [JsonConstructor]
        public CanNotSkipEnemy(ReasonType reason, ArenaType arena)
        {
            Reason = reason;
            Arena = arena;
        }

        #region Json-properties

        [JsonProperty] public ReasonType Reason { get; private set; }
        [JsonProperty] public ArenaType Arena { get; private set; }

        #endregion

        #region Nested

        /// <summary>
        /// Members take the values 0, 1 and 2 in declaration order, so inserting or reordering
        /// members shifts the numbers of later ones.
        /// </summary>
        public enum ReasonType
        {
            NotEnoughGold,
            TimeIsOut,
            InternalError
        }
        #endregion
    }
}
