/*
 * Client message confirming that a game end was received for one session id; it always requests a
 * response.
 */
using Newtonsoft.Json;

namespace Protocol.Common
{
    public sealed class GameEndReceived : Message
    {
        [JsonConstructor]
        public GameEndReceived(string sessionId)
        {
            SessionId = sessionId;
            NeedResponse = true;
        }



        [JsonProperty]
        public string SessionId
        {
            get; private set;
        }
    }
}
