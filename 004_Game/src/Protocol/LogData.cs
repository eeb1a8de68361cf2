/*
 * Payload for uploading a client log: client id, platform, version, send time and an HTML log
 * body. Json.NET builds it through the attributed constructor, matching parameters to JSON keys by
 * name, and JsonProperty lets it serialize the properties even though their setters are private.
 */
using Newtonsoft.Json;
using System;

namespace Protocol
{
    public class LogData
    {
        [JsonConstructor]
        public LogData(
            string clientId,
            string clientPlatform,
            string clientVersion,
            DateTime sendDateTime,
            string htmlLog)
        {
            this.ClientId = clientId;
            this.ClientPlatform = clientPlatform;
            this.ClientVersion = clientVersion;
            this.SendDateTime = sendDateTime;
            this.HtmlLog = htmlLog;
        }

        [JsonProperty]
        public string ClientId { get; private set; }
        [JsonProperty]
        public string ClientPlatform { get; private set; }
        [JsonProperty]
        public string ClientVersion { get; private set; }
        [JsonProperty]
        public DateTime SendDateTime { get; private set; }
        [JsonProperty]
        public string HtmlLog { get; private set; }
    }
}
