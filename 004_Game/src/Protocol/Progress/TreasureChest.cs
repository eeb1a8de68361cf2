/*
 * Immutable message describing one treasure chest slot. The first constructor, which Json.NET also
 * uses, gives the state and timing only and marks rewards as absent with Gold = int.MinValue and
 * null arrays. The second always sets State to Opened and carries the gold, item and hero arrays.
 * Json.NET sets Gold, Diamond, Items and Heroes from the JSON after the constructor runs, so those
 * markers remain only when the fields are missing.
 */
using System;
using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class TreasureChest : Message
    {
        [JsonConstructor]
        public TreasureChest(
            int slot,
            int chestId,
            StateType state,
            long openingTime,
            long timer = long.MaxValue)
        {
            Slot = slot;
            ChestId = chestId;
            State = state;
            OpeningTime = openingTime;
            Timer = timer;
            Gold = int.MinValue;
            Items = null;
            Heroes = null;
        }

        public TreasureChest(
            int slot,
            int chestId,
            long openingTime,
            long timer,
            int gold, int[] items, int[] heroes)
        {
            Slot = slot;
            ChestId = chestId;
            State = StateType.Opened;
            OpeningTime = openingTime;
            Timer = timer;
            Gold = gold;
            Items = items;
            Heroes = heroes;
        }

        #region Json-properties

        [JsonProperty]
        public int Slot { get; private set; }

        [JsonProperty]
        public int ChestId { get; private set; }

        [JsonProperty]
        public StateType State { get; private set; }

        [JsonProperty]
        public long OpeningTime { get; private set; }

        [JsonProperty]
        public long Timer { get; private set; }

        [JsonProperty]
        public int Gold { get; private set; }

        [JsonProperty]
        public int Diamond { get; private set; }

        [JsonProperty]
        public int[] Items { get; private set; }

        [JsonProperty]
        public int[] Heroes { get; private set; }

        #endregion

        #region Nested

        /// <summary>
        /// Bits 1, 2, 4, 8 and 16 can be combined; for example, Opened | Dropped is 18.
        /// InternalError is 0, the value with no bit set.
        /// </summary>
        [Flags]
        public enum StateType
        {
            InternalError = 0,
            TimerStarted = 1 << 0,
            Opened = 1 << 1,
            AnotherChestInProgress = 1 << 2,
            SlotIsEmpty = 1 << 3,
            Dropped = 1 << 4
        }
        #endregion
    }
}
