/*
 * Immutable message naming a single arena; Json.NET rebuilds it through the marked constructor.
 */
using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class EnemyNotFound : Message
    {
        [JsonConstructor]
        public EnemyNotFound(ArenaType arena)
        {
            Arena = arena;
        }

        #region Json-properties

        [JsonProperty] public ArenaType Arena { get; private set; }

        #endregion
    }
}
