// Stand-in for the OpenIAB (OnePF) plugin's Purchase: a store receipt read from and written to JSON.
using Newtonsoft.Json.Linq;

namespace OnePF
{
    public class Purchase
    {
        public Purchase(string json)
        {
            var o = JObject.Parse(json);
            Sku = (string)o["sku"];
            Token = (string)o["token"];
            Signature = (string)o["signature"];
            OriginalJson = (string)o["originalJson"];
            OrderId = (string)o["orderId"];
            PurchaseTime = (long?)o["purchaseTime"] ?? 0L;
            DeveloperPayload = (string)o["developerPayload"];
        }

        public string Sku { get; private set; }
        public string Token { get; private set; }
        public string Signature { get; private set; }
        public string OriginalJson { get; private set; }
        public string OrderId { get; private set; }
        public long PurchaseTime { get; private set; }
        public string DeveloperPayload { get; private set; }

        public string Serialize()
        {
            var j = new JSON();
            j["sku"] = Sku;
            j["token"] = Token;
            j["signature"] = Signature;
            j["originalJson"] = OriginalJson;
            j["orderId"] = OrderId;
            j["purchaseTime"] = PurchaseTime;
            j["developerPayload"] = DeveloperPayload;
            return j.serialized;
        }
    }
}
