/*
 * Immutable message holding a yes/no confirmation flag for a given arena, rebuilt by Json.NET
 * through the marked constructor.
 */
using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class ConfirmationOfExitFromArena : Message
    {
        [JsonConstructor]
        public ConfirmationOfExitFromArena(bool confirmed, ArenaType arena) 
        {
            Confirmed = confirmed;
            Arena = arena;
        }

        #region Json-properties

        [JsonProperty] public bool Confirmed { get; private set; }
        [JsonProperty] public ArenaType Arena { get; private set; }

        #endregion
    }
}
