/*
 * Immutable message holding an integer step and a long end date, both set once by the marked
 * constructor, which Json.NET also uses to read the message back.
 */
using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class WinstreakState : Message
    {
        [JsonConstructor]
        public WinstreakState(int step, long endDate)
        {
            Step = step;
            EndDate = endDate;
        }

        #region Json-properties

        [JsonProperty] public int Step { get; private set; }
        [JsonProperty] public long EndDate { get; private set; }

        #endregion
    }
}
