/*
 * Authentication reply that Json.NET fills through the empty constructor and private setters:
 * internal player id, token, host and port. errno defaults to Success, value 0, when the JSON
 * leaves it out.
 */
using Newtonsoft.Json;

namespace Protocol
{
    public sealed class AuthResponse : Message
    {
        public enum Error { Success, NoRecord, PlatformPlayerIdRequired };



        [JsonConstructor]
        public AuthResponse() {}



        /// <summary> Игровой (внутренний) ID пользователя </summary>
        [JsonProperty]
        public string PlayerId { get; private set; }

        [JsonProperty]
        public string Token { get; private set; }

        [JsonProperty]
        public string Host { get; private set; }

        [JsonProperty]
        public int Port { get; private set; }

        [JsonProperty]
        public Error errno { get; private set; }
    }
}
