/*
 * Turns a [Serializable] object into text and back, keeping its type and all its fields (private
 * ones too), so saved timers and analytics buffers come back as the objects they were.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Elsarex.Common
{
    public static class CommonSerializer
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false }
        };

        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value, settings);
        }

        public static object DeserializeObject(string text)
        {
            return JsonConvert.DeserializeObject(text, settings);
        }
    }
}
