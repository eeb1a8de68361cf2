/*
 * Shows a store product's price on a label and enables its confirm button once store details for
 * that product id are found. TrackInAppProduct sets the product and does one lookup. A coroutine
 * then polls the store every half second until details are found. That coroutine is started by
 * Start or, if Start has already run, by TrackInAppProduct, which the alreadyStarted flag decides.
 */
using System.Collections;

namespace UI.DialogWindows
{
	using UnityEngine;
	using UnityEngine.UI;
	using Localization;
	
	public class InAppBuyInfoBlock : MonoBehaviour
	{
		private const float WAIT_SKU_TIME = 0.5f;
		
		[SerializeField]
		private Text priceLabel;

		/// <summary>
		/// Becomes true at the end of Start, so TrackInAppProduct knows whether it must start
		/// polling itself.
		/// </summary>
		private bool alreadyStarted = false;

        private Button confirmButton;

        private OnePF.SkuDetails lotInfo;

        private bool allowConfirm;

        private string productId = string.Empty;

		/// <summary>
		/// Clears any earlier details, shows the connecting text and disables the button until
		/// details are found.
		/// </summary>
		public void TrackInAppProduct(string productId, Button confirmButton, bool allowConfirm)
		{
            this.productId = productId;
            this.confirmButton = confirmButton;
            this.lotInfo = null;
            this.allowConfirm = allowConfirm;

            Localizer.LocalizeAndShow(priceLabel, "connecting");
            DisableUI.SetEnabled(this.confirmButton.gameObject, false);

		    CheckSkuDetails();
            // For these product ids the label gets fixed text. If the first lookup found no
            // details, a later successful lookup in the timer replaces this text.
            if (productId == "com.elsarex.hp.treasury_slot")
            {
                priceLabel.text = "30";
            }
            else if (productId == "com.elsarex.hp.slot2")
            {
                priceLabel.text = "30";
            }
            else if (productId == "com.elsarex.hp.slot3")
            {
                priceLabel.text = "60";
            }
            else if (productId == "com.elsarex.hp.slot4")
            {
                priceLabel.text = "90";
            }
            else if (productId == "com.elsarex.hp.gold06")
            {
                priceLabel.text = "777";
            }
            // If Start has not run yet, Start begins the polling instead, because productId is set
            // by then.
            if (alreadyStarted)
			{
				TrackSku();
			}
		}

		private void Start()
		{
			if (!string.IsNullOrEmpty(productId))
			{
				TrackSku();
			}
			alreadyStarted = true;
		}

		private void TrackSku()
		{
			StartCoroutine(SkuTimer());
		}

		/// <summary>
		/// The first lookup runs at once, then one runs every WAIT_SKU_TIME seconds until details
		/// are found.
		/// </summary>
		IEnumerator SkuTimer()
		{
			while (this.lotInfo == null)
			{
				CheckSkuDetails();
				yield return new WaitForSeconds(WAIT_SKU_TIME);
			}
		}

		/// <summary>
		/// Details shown as value then currency code, such as 4.99 with USD giving "4.99 USD". The
		/// button is enabled only if allowConfirm is true; with false it stays disabled.
		/// </summary>
		private void CheckSkuDetails()
		{
			lotInfo = InApps.Store.GetSkuDetails(productId);
		    if (lotInfo != null)
		    {
		        this.priceLabel.text = string.Format("{0} {1}", lotInfo.PriceValue, lotInfo.CurrencyCode);
		        DisableUI.SetEnabled(this.confirmButton.gameObject, this.allowConfirm);
		    }
		}
	}
}
