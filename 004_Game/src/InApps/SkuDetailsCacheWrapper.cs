/*
 * Stores a set of in-app product descriptions as serialized strings and rebuilds them on demand.
 * The array constructor writes nine fields of each SkuDetails into a JSON object and keeps its
 * serialized text. GetAsSkuDetails passes each stored string back to the SkuDetails string
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OnePF;

namespace InApps
{
    /// <summary>
    /// Работа с серверным кэшем информации о продуктах.
    /// </summary>
    public class SkuDetailsCacheWrapper
    {
        /// <summary>
        /// Serialized JSON text, one entry per product, in the order of the input array; only the
        /// array constructor assigns it.
        /// </summary>
        private string[] skuDetailsStrs;

        public SkuDetailsCacheWrapper()
        {
        }

        public SkuDetailsCacheWrapper(SkuDetails[] newSkuDetails)
        {
            var skuDetailsStrs = new List<string>();

            foreach (var skuDetail in newSkuDetails)
            {
                var skuDetailStr = new JSON();

                skuDetailStr["itemType"] = skuDetail.ItemType;
                skuDetailStr["sku"] = skuDetail.Sku;
                skuDetailStr["type"] = skuDetail.Type;
                skuDetailStr["price"] = skuDetail.Price;
                skuDetailStr["title"] = skuDetail.Title;
                skuDetailStr["description"] = skuDetail.Description;
                skuDetailStr["json"] = skuDetail.Json;
                skuDetailStr["currencyCode"] = skuDetail.CurrencyCode;
                skuDetailStr["priceValue"] = skuDetail.PriceValue;

                skuDetailsStrs.Add(skuDetailStr.serialized);
            }

            this.skuDetailsStrs = skuDetailsStrs.ToArray();            
        }

        /// <summary>
        /// Returns a new list on each call, so changes to it do not affect the stored strings.
        /// </summary>
        public List<SkuDetails> GetAsSkuDetails()
        {
            var skuDetails = new List<SkuDetails>();

            foreach (var skuDetailStr in skuDetailsStrs)
            {                
                skuDetails.Add(new SkuDetails(skuDetailStr));
            }

            return skuDetails;
        }        
    }
}
