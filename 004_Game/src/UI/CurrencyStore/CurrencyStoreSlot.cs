/*
 * One pack row in the currency store. Build fills in the amount, price, bonus, rarity and icon
 * from a HardCurrencyItem. The owning window then calls UpdateSaleOffer every second to refresh
 * the sale countdown. A tap is forwarded to the window's BuyItem, together with the slot's index,
 * but only when the client is authorized.
 */
using UI;
using Localization;
using System;
using UnityEngine;
using UnityEngine.UI;
using Elsarex.Net.Protocol;

namespace UI.CurrencyStore
{
	public class CurrencyStoreSlot : MonoBehaviour {
		[SerializeField] Image         packIcon        = null;
		[SerializeField] GameObject    saleIcon        = null;
	    [SerializeField] Text          saleIconText    = null;
		[SerializeField] GameObject    saleInfoRoot    = null;
		[SerializeField] Text          saleOfferTitleText = null;
		[SerializeField] Text          saleOfferTimeText  = null;
		[SerializeField] GameObject    bestDealIcon          = null;
		[SerializeField] Text          bestDealIconText      = null;
		[SerializeField] GameObject    bestDealInfoRoot      = null;
		[SerializeField] Text          bestDealPercentTitleText = null;
		[SerializeField] Text          bestDealPercentText      = null;
		[SerializeField] Text          gameMoneyText    = null;
		[SerializeField] Text          realPriceText    = null;
		[SerializeField] Button        buyButton        = null;
		[SerializeField] Sprite[]      packIcons        = null;
		[SerializeField] Rarity        rarityIndicator = null;
		[NonSerialized]  CurrencyStoreWindow window     = null;
		
		/// <summary>
		/// Position of this slot in the window's list. It picks the icon and is handed back to
		/// BuyItem.
		/// </summary>
		int index;

		public HardCurrencyItem Pack { get; private set; }

		public Sprite PackIconSprite {
			get {
				return packIcon != null ? packIcon.sprite : null;
			}
		}

		public string PackPurchaseDoneText {
			get {
				var text = string.Empty;
				Localizer.Instance.LocalizeAndFormat ("store buy complete", out text);
				return text;
			}
		}
		
		public void Build (CurrencyStoreWindow window, HardCurrencyItem item, int index) {
			Pack = item;
			this.window = window;
			this.index = index;

			var isBestDeal = item.Tag == CurrencyTag.BEST_DEAL;

			// Groups digits in threes from the right, separated by spaces. For example, 1234567 is
			// walked from its last digit, and a space goes before every third digit that is not
			// the first one, giving "1 234 567". For 100 the third digit is at index 0, so no
			// space is added.
			var digits = item.Amount.ToString ();
			var amountText = string.Empty;
			var digitCount = 0;
			for (var i = digits.Length - 1; i >= 0; i--) {
				var digit = digits[i].ToString ();
				digitCount++;
				if (digitCount % 3 == 0 && i > 0)
					digit = " " + digit;
				amountText = digit + amountText;
			}
			gameMoneyText.text = amountText;

			realPriceText.text = string.Format("{0} {1}", item.Price, item.CurrencyCode);
			bestDealPercentText.text = string.Format("+{0}%", item.Bonus.ToString());

			Localizer.LocalizeAndShow(bestDealIconText, "deal");
			Localizer.LocalizeAndShow(bestDealPercentTitleText, "more crystals");
			Localizer.LocalizeAndShow(saleOfferTitleText, "offer");

			bestDealIcon.gameObject.SetActive(isBestDeal);
			bestDealInfoRoot.gameObject.SetActive(isBestDeal);

			rarityIndicator.Build(item.Rarity);

			// When there are more packs than icons, the slot keeps the sprite the prefab already
			// had.
			if (index < packIcons.Length)
				packIcon.sprite = packIcons [index];
			
			UpdateSaleOffer();
		}

		public void UpdateSaleOffer() {
			if (Pack == null)
				return;
			var isOffer = Pack.Tag == CurrencyTag.SALE;
			if (isOffer) {
				// The countdown is shown as days:hours:minutes:seconds, each padded to two digits.
				// For example, 1 day 2 h 3 m 4 s is shown as "01:02:03:04".
				var time = Pack.OfferExpirationUTCTime - DateTime.UtcNow;
				saleOfferTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", time.Days, time.Hours, time.Minutes, time.Seconds);

				Localizer.LocalizeAndShow(saleIconText, "sale");
				saleIconText.text += string.Format(" -{0}%", Pack.Discount);
			}

			saleIcon.gameObject.SetActive(isOffer);
			saleInfoRoot.gameObject.SetActive(isOffer);
		}
		
		/// <summary>
		/// When the client is not authorized, the connection window is requested and no purchase
		/// starts.
		/// </summary>
		void OnButtonClick() {
			if (!HAPClient.Progress.ClientProgress.Instance.IsConnected) {
				Instantiate(WindowPrefabs.Instance.noConnectionWindowPrefab).ShowNoConnection();
				return;
			}
			window.BuyItem(this, index);
		}

		void Start() {
			// The listener is added once, when the slot starts, so the click handler is never
			// registered twice.
			buyButton.onClick.AddListener (OnButtonClick);
		}
	}
}
