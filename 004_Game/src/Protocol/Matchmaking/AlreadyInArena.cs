/*
 * Immutable message carrying one arena value, rebuilt by Json.NET through the marked constructor,
 * whose arena parameter matches Arena by name.
 */
using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class AlreadyInArena : Message
    {
        [JsonConstructor]
        public AlreadyInArena(ArenaType arena) 
        {
            Arena = arena;
        }

        #region Json-properties

        [JsonProperty] public ArenaType Arena { get; private set; }

        #endregion
    }
}
