/*
 * Message naming a chest slot and an immediately flag; the marked constructor stores both and sets
 * the inherited NeedResponse flag to true, including during deserialization.
 */
using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class TreasuryOpenChest : Message
    {
        [JsonConstructor]
        public TreasuryOpenChest(
            int slot,
            bool immediately)
        {
            Slot = slot;
            Immediately = immediately;
            NeedResponse = true;
        }

        #region Json-properties

        [JsonProperty]
        public int Slot { get; private set; }

        [JsonProperty]
        public bool Immediately { get; private set; }

        #endregion
    }
}
