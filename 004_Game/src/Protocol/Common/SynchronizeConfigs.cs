/*
 * Client request carrying one SHA-1 string over all the configs it holds; ConfigsUpdate carries a
 * field of the same name.
 */
using Newtonsoft.Json;



namespace Protocol.Common
{
    public sealed class SynchronizeConfigs : Message
    {
        [JsonConstructor]
        public SynchronizeConfigs(string allConfigsSha1)
        {
            AllConfigsSha1 = allConfigsSha1;

            // Обязательный запрос
            NeedResponse = true;
        }



        [JsonProperty]
        public string AllConfigsSha1
        {
            get; private set;
        }
    }
}
