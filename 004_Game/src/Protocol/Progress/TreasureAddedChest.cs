/*
 * Immutable message bundling a result, a chest id, a slot and a Treasury snapshot, all set by the
 * marked constructor.
 */
using System;
using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class TreasureAddedChest : Message
    {
        [JsonConstructor]
        public TreasureAddedChest(ResultType result, int chestId, int slot, Treasury treasury)
        {
            ChestId = chestId;
            Slot = slot;
            Treasury = treasury;
            Result = result;
        }

        #region Json-properties

        [JsonProperty]
        public ResultType Result { get; private set; }

        [JsonProperty]
        public int ChestId { get; private set; }

        [JsonProperty]
        public int Slot { get; private set; }

        [JsonProperty]
        public Treasury Treasury { get; private set; }

        #endregion

        #region Nested

        /// <summary>
        /// Bit values are 0, 1, 2 and 4, so results can be combined; for example, NotEnoughSlots |
        /// InvalidChestId is 6. InternalError, being 0, is the value with no bits set, and
        /// Enum.HasFlag(InternalError) is true for every value.
        /// </summary>
        [Flags]
        public enum ResultType
        {
            InternalError = 0,
            Added = 1 << 0,
            NotEnoughSlots = 1 << 1,
            InvalidChestId = 1 << 2,
        }
        #endregion
    }
}
