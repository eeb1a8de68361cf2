using Newtonsoft.Json;

namespace Protocol.Matchmaking
{
    public sealed class ReadyToFight : Message
    {
        [JsonConstructor]
        public ReadyToFight(DuelReadyStatus status)
        {
            Status = status;
        }

        #region Json-properties

        [JsonProperty] public DuelReadyStatus Status { get; private set; }

        #endregion
    }
}
