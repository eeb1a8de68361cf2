using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class ExitFromArena : Message
    {
        [JsonConstructor]
        public ExitFromArena(ArenaType arena)
        {
            Arena = arena;
            NeedResponse = true;
        }

        #region Json-properties

        [JsonProperty] public ArenaType Arena { get; private set; }

        #endregion
    }
}
