/*
 * A currency pack model built from the server's HardCurrency record. It keeps the amount, bonus
 * percentage, rarity and sale tag. The offer can expire: once its UTC expiry has passed,
 * TryDisableOffer returns the pack to its normal amount. The price and currency code only come in
 * later, through SpecifyPriceDetails, from store SKU details.
 */
using UnityEngine;
using Localization;
using System;
using OnePF;
using Elsarex.Net.Protocol;

namespace UI.CurrencyStore
{
	public class HardCurrencyItem {
		public int CurrencyID;
		private CurrencyTag tag = CurrencyTag.DEFAULT;
	    private int defaultAmount;

	    public HardCurrencyItem(HardCurrency item)
		{
			// The price shows "-" until SpecifyPriceDetails supplies the store price.
			Price               = "-";
			AppleProductId      = item.appleProductId;
			Amount              = item.amount;
	        CurrencyID          = item.id;
			var discount        = item.additionalPercent;
			Discount            = discount;
			// Discount and Bonus both come from additionalPercent, and expiry sets both to zero
			// together.
			Bonus               = discount;
            defaultAmount       = item.amountAfterPromoExpiration;
            OfferExpirationUTCTime = TimeUtils.DateTimeFromMilliseconds(item.promoExpirationUTC);
            tag                 = item.tag;
			Rarity              = (Game.Settings.Rarity) item.rarity;
			NonConsumable       = false;

            Debug.LogF("Currency: id={0} price={1} amount={2} discount={3} defaultAmount={4} tag={5} expiration={6} nonConsumable={7} rarity={8}",
                CurrencyID, Price, Amount, Discount, defaultAmount, tag, OfferExpirationUTCTime, NonConsumable, Rarity);

            // Running the check here means a pack whose offer had already expired when it was
            // received starts out as a normal pack.
            TryDisableOffer();
		}

		public string Price { get; private set; }

		public string CurrencyCode { get; private set; }

		public string AppleProductId { get; private set; }

		public int Amount { get; private set; }

		public int Bonus { get; private set; }

		public int Discount { get; private set; }
		
		public Game.Settings.Rarity Rarity { get; private set; }
		
		public bool NonConsumable { get; private set; }
		
		public CurrencyTag Tag {
			get {
				return tag;
			}
		}
		
		public DateTime OfferExpirationUTCTime { get; private set; }

        public void TryDisableOffer()
        {
            // If the offer is on sale and its expiry is at or before now, the tag becomes DEFAULT
            // and the amount becomes amountAfterPromoExpiration. Packs that are not tagged as on
            // sale are never changed.
            if (tag == CurrencyTag.SALE && OfferExpirationUTCTime <= DateTime.UtcNow)
            {
                tag = CurrencyTag.DEFAULT;
                Amount = defaultAmount;
                Discount = Bonus = default(int);
                UnityEngine.Debug.Log("Offer expired");
            }
        }
		
		public void SpecifyPriceDetails(SkuDetails skuDetails) {
			// With null details, the price stays "-" and the currency code stays null.
			if (skuDetails == null) {
				return;
			}
			
			Price = skuDetails.PriceValue;
			CurrencyCode = skuDetails.CurrencyCode;
		}
	}
}
