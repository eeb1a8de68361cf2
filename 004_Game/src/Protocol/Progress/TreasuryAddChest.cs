/*
 * Message asking to add the given chest id; the constructor sets the inherited NeedResponse flag
 * to true, including when Json.NET rebuilds it.
 */
using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class TreasuryAddChest : Message
    {
        [JsonConstructor]
        public TreasuryAddChest(int chestId)
        {
            ChestId = chestId;
            NeedResponse = true;
        }

        #region Json-properties

        [JsonProperty] public int ChestId { get; private set; }

        #endregion
    }
}
