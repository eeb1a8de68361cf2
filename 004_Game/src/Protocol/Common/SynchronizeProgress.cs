/*
 * Client request carrying the whole player progress as one JSON string rather than a structured
 * object, so its content is whatever PlayerProgress serializes to; it always requests a response.
 */
using Newtonsoft.Json;

namespace Protocol.Common
{
    public sealed class SynchronizeProgress : Message
    {
        [JsonConstructor]
        public SynchronizeProgress(string playerProgressJson)
        {
            PlayerProgressJson = playerProgressJson;

            // Обязательный запрос.
            NeedResponse = true;
        }



        /// <summary> json представление PlayerProgress. </summary>
        [JsonProperty]
        public string PlayerProgressJson
        {
            get; private set;
        }
    }
}
