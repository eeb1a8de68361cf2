/*
 * Treasury snapshot made of an array of chests, one extra chest and a daily bonus time; the nested
 * Chest is a plain holder of an id, an opening time and a timer. Treasury has no parameterless
 * constructor and one public constructor, so Json.NET builds it through that constructor and then
 * fills DailyBonusTime from the JSON. The constructor itself leaves DailyBonusTime at 0.
 */
using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class Treasury : Message
    {
        public Treasury(Chest[] chests, Chest extraChest)
        {
            Chests = chests;
            ExtraChest = extraChest;
        }

        #region Json-properties

        [JsonProperty]
        public Chest[] Chests { get; private set; }

        [JsonProperty]
        public Chest ExtraChest { get; private set; }

        [JsonProperty]
        public long DailyBonusTime { get; private set; }

        #endregion

        #region Nested

        public sealed class Chest
        {
            [JsonConstructor]
            public Chest(int id, long openingTime, long timer)
            {
                Id = id;
                OpeningTime = openingTime;
                Timer = timer;
            }

            #region Json-properties

            [JsonProperty]
            public int Id { get; private set; }

            [JsonProperty]
            public long OpeningTime { get; private set; }

            [JsonProperty]
            public long Timer { get; private set; }

            #endregion
        }
        #endregion
    }
}
