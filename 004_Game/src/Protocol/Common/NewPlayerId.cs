/*
 * Message carrying a new internal player id; its constructor always requests a response.
 */
using Newtonsoft.Json;

namespace Protocol.Common
{
    public sealed class NewPlayerId : Message
    {
        [JsonConstructor]
        public NewPlayerId(string playerId)
        {
            PlayerId = playerId;
            NeedResponse = true;
        }



        [JsonProperty]
        public string PlayerId
        {
            get; private set;
        }
    }
}
