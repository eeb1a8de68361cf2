/*
 * Client authentication message with player id and token. The empty constructor serves Json.NET,
 * which then fills the private setters; the other constructor sets both values directly.
 */
using Newtonsoft.Json;



namespace Protocol
{
    public sealed class Auth : Message
    {
        [JsonConstructor]
        public Auth() {}

        public Auth(string playerId, string token)
        {
            PlayerId = playerId;
            Token = token;
        }



        [JsonProperty]
        public string PlayerId
        {
            get;
            private set;
        }

        [JsonProperty]
        public string Token
        {
            get;
            private set;
        }
    }
}
