using Newtonsoft.Json;
using Protocol.Common;
using Protocol.Progress;

namespace Protocol.Matchmaking
{
    public sealed class EnterTheArena : BaseProgressQuery
    {
        public EnterTheArena(
            ArenaType arena,
            SynchronizeProgress progress,
            SynchronizeConfigs configs) : this(arena, -1, progress, configs)
        {
        }

        [JsonConstructor]
        public EnterTheArena(
            ArenaType arena,
            int eventId,
            SynchronizeProgress progress,
            SynchronizeConfigs configs) : base(progress, configs)
        {
            Arena = arena;
            EventId = eventId;
        }

        #region Json-properties

        [JsonProperty] public ArenaType Arena { get; private set; }
        [JsonProperty] public int EventId { get; private set; }

        #endregion
    }
}
