/*
 * Shows a full-treasury warning with a button that buys an extra slot through
 * TreasuryPanel.BuyLockedSlot, whose success and failure callbacks confirm or cancel this dialog.
 * Outside the editor, the button stays disabled until the store returns details for the slot's
 * SKU. LateUpdate polls for those details about once a second and enables the button when they
 * arrive.
 */
using Game.Settings;
using OnePF;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.DialogWindows
{
	public class TreasuryFullWarningWithBuySlot : ConfirmDialog
	{
		public TreasuryFullWarningWithBuySlot()
		{
		}

		/// <summary>
		/// Runs the single-argument Show first, so the extra caller listener is added after the buy
		/// listener and runs after it on each click.
		/// </summary>
		public void Show(string slotProductSku, UnityAction onBuyButtonClicked)
		{
			this.Show(slotProductSku);
			this.buyButton.onClick.AddListener(onBuyButtonClicked);
		}

		/// <summary>
		/// Each call adds another listener to the button without removing earlier ones, so calling
		/// Show twice makes one click start two purchases.
		/// </summary>
		public void Show(string slotProductSku)
		{
			this.slotSku = slotProductSku;
			// In the editor the store is skipped and the price is filled at once; elsewhere, with
			// no product details yet, the button is disabled until LateUpdate finds them.
			if (!Application.isEditor && this.productInfo == null)
			{
				DisableUI.SetEnabled(this.buyButton.gameObject, false, false, false, false, true);
			}
			else
			{
				this.priceText.text = "200";
			}
			this.buyButton.onClick.AddListener(delegate()
			{
				TreasuryPanel.BuyLockedSlot(delegate
				{
					this.OnConfirmClick();
				}, delegate
				{
					this.OnCancelClick();
				});
			});
		}

		/// <summary>
		/// Polling runs only outside the editor and only until productInfo is set; after that the
		/// method does nothing.
		/// </summary>
		private void LateUpdate()
		{
			if (!Application.isEditor && this.productInfo == null)
			{
				// The timer starts at zero, so the first frame queries the store at once; later
				// queries happen after about one second of unscaled time, which keeps polling
				// while the game's timeScale is zero.
				if (this.skuCheckTimer <= 0f)
				{
					this.productInfo = InApps.Store.GetSkuDetails(this.slotSku);
					if (this.productInfo != null)
					{
						this.priceText.text = "200";
						DisableUI.SetEnabled(this.buyButton.gameObject, true, false, false, false, true);
					}
					this.skuCheckTimer = 1f;
				}
				else
				{
					this.skuCheckTimer -= Time.unscaledDeltaTime;
				}
			}
		}

		[SerializeField]
		private Button buyButton;

		[SerializeField]
		private Text priceText;

		private string slotSku = string.Empty;

		private float skuCheckTimer;

		private SkuDetails productInfo;
	}
}
