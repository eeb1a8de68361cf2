/*
 * Empty request to return to a fight, always marked as needing a response.
 */
using Newtonsoft.Json;

namespace Protocol.Common
{
    public sealed class ReturnToFight : Message
    {
        [JsonConstructor]
        public ReturnToFight()
        {
            NeedResponse = true;
        }
    }
}
