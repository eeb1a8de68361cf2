/*
 * Payload-free message whose constructor only sets the inherited NeedResponse flag to true.
 */
using Newtonsoft.Json;

namespace Protocol.Progress
{
    public sealed class TreasuryDailyLoginBonus : Message
    {
        [JsonConstructor]
        public TreasuryDailyLoginBonus()
        {
            NeedResponse = true;
        }
    }
}
