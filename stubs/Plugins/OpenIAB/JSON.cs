// Stand-in for the OpenIAB (OnePF) plugin's JSON helper: a key/value object written out as JSON text.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OnePF
{
    public class JSON
    {
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public object this[string key]
        {
            set { fields[key] = value; }
        }

        public string serialized
        {
            get { return JsonConvert.SerializeObject(fields); }
        }
    }
}
