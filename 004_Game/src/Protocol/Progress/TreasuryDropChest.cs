/*
 * Message naming one chest slot, built through the marked constructor, which also sets the
 * inherited NeedResponse flag to true.
 */
using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class TreasuryDropChest : Message
    {
        [JsonConstructor]
        public TreasuryDropChest(int slot)
        {
            Slot = slot;
            NeedResponse = true;
        }

        #region Json-properties

        [JsonProperty]
        public int Slot { get; private set; }

        #endregion
    }
}
