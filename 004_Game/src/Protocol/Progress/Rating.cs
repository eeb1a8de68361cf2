using System;
using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class Rating : Message
    {
        [JsonConstructor]
        public Rating(int eventId, PlayerInfo[] players)
        {
            EventId = eventId;
            Players = players;
        }

        #region Json-properties

        [JsonProperty]
        public int EventId { get; private set; }

        [JsonProperty]
        public PlayerInfo[] Players { get; private set; }

        #endregion

        #region Nested

        public sealed class PlayerInfo
        {
            [JsonConstructor]
            public PlayerInfo(string name, long place, int gradesCollected, long scores, InfoType info)
            {
                Name = name;
                Place = place;
                GradesCollected = gradesCollected;
                Scores = scores;
                Info = info;
            }

            [JsonProperty]
            public string Name { get; private set; }

            [JsonProperty]
            public long Place { get; private set; }

            [JsonProperty]
            public int GradesCollected { get; private set; }

            [JsonProperty]
            public long Scores { get; private set; }

            [JsonProperty]
            public InfoType Info { get; private set; }

            [Flags]
            public enum InfoType
            {
                None = 0,
                Buyer = 1 << 0
            }
        }
        #endregion
    }
}
