// Stand-in for the MiniJSON plugin: Json.Deserialize reads a JSON text into Dictionary<string, object>,
// List<object>, long, double, string, bool and null; Json.Serialize writes such a tree back. Reading and
// writing are handed to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Returns the parsed tree, or null when the text is null or not valid JSON.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }

            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                {
                    if (!reader.Read())
                    {
                        return null;
                    }

                    var result = ReadValue(reader);
                    return reader.Read() ? null : result;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        private static object ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var dictionary = new Dictionary<string, object>();
                    while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
                    {
                        var key = (string)reader.Value;
                        reader.Read();
                        dictionary[key] = ReadValue(reader);
                    }
                    return dictionary;

                case JsonToken.StartArray:
                    var list = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        list.Add(ReadValue(reader));
                    }
                    return list;

                case JsonToken.Integer:
                    return reader.Value is long ? reader.Value : (object)System.Convert.ToDouble(reader.Value);

                case JsonToken.Float:
                case JsonToken.String:
                case JsonToken.Boolean:
                case JsonToken.Null:
                    return reader.Value;

                default:
                    throw new JsonReaderException("Unexpected token " + reader.TokenType);
            }
        }
    }
}
