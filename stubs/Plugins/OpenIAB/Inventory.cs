// Stand-in for the OpenIAB (OnePF) plugin's Inventory: the products and owned purchases a store
// query returns. The billing stand-in fills in the requested skus and never a purchase.
using System.Collections.Generic;

namespace OnePF
{
    public class Inventory
    {
        private readonly List<SkuDetails> skus = new List<SkuDetails>();
        private readonly List<Purchase> purchases = new List<Purchase>();

        internal void AddSkuDetails(SkuDetails details)
        {
            skus.Add(details);
        }

        public List<SkuDetails> GetAllAvailableSkus()
        {
            return new List<SkuDetails>(skus);
        }

        public List<Purchase> GetAllPurchases()
        {
            return new List<Purchase>(purchases);
        }
    }
}
