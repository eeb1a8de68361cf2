// Stand-in for the OpenIAB (OnePF) plugin's SkuDetails: a product's store listing, read from the
// JSON that SkuDetailsCacheWrapper writes with the JSON class.
using Newtonsoft.Json.Linq;

namespace OnePF
{
    public class SkuDetails
    {
        public SkuDetails(string json)
        {
            var o = JObject.Parse(json);
            ItemType = (string)o["itemType"];
            Sku = (string)o["sku"];
            Type = (string)o["type"];
            Price = (string)o["price"];
            Title = (string)o["title"];
            Description = (string)o["description"];
            Json = (string)o["json"];
            CurrencyCode = (string)o["currencyCode"];
            PriceValue = (string)o["priceValue"];
        }

        public string ItemType { get; private set; }
        public string Sku { get; private set; }
        public string Type { get; private set; }
        public string Price { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Json { get; private set; }
        public string CurrencyCode { get; private set; }
        public string PriceValue { get; private set; }
    }
}
