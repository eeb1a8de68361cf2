/*
 * Fills in the body of a sell-item confirmation: localized title, description and button text, an
 * item picture, a coin or gem icon and the sale price. The price shown is the top of the item's
 * sale cost range, and it is passed to the button text as an argument. Any exception while filling
 * is logged rather than thrown, so the caller's window still opens.
 */
using System;
using Game.Settings;
using UI.DialogWindows;
using UI.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
	public class SellItem : MonoBehaviour
	{
		public SellItem()
		{
		}

		public void Show(ItemSettings itemKind, Image image)
		{
			Localization.Localizer.LocalizeAndShow(this.descrTitle, "confirm sell", new object[0]);
			// If a step throws, the texts and images set before it stay as they are and the rest
			// are skipped.
			try
			{
				Localization.Localizer.LocalizeAndShow(this.descr, "confirm sell desc", new object[0]);
				Localization.Localizer.LocalizeAndShow(this.buttonMainLabel, "sell for", new object[] { itemKind.CostOfSaleRange.max });
				Localization.Localizer.LocalizeAndShow(this.titleText, "sale title", new object[0]);
				// With a slot assigned, the slot draws the item itself; otherwise the sprite is
				// loaded from Resources at "items/" plus the item's image file name and written
				// into the caller's Image.
				if (this.slot != null)
				{
					this.slot.Build(itemKind, false, -1, false);
				}
				else
				{
					string path = string.Format("{0}/{1}", "items", itemKind.ImageFileName);
					image.sprite = Resources.Load<Sprite>(path);
					if (image.sprite == null)
					{
						Debug.LogError("Show failed : Sprite resource not found");
					}
					else
					{
						// The sprite is fitted to the 25 by 25 FRAME_SIZE only after it loaded, so
						// a missing resource just logs an error.
						UIHelper.FitImageToSize(image, SellItem.FRAME_SIZE);
					}
				}
				// Only Diamond shows the gem icon; every other currency type shows the coin icon,
				// and exactly one of the two is enabled.
				if (itemKind.CurrencyType == ItemSettings.ItemCurrency.Diamond)
				{
					this.currencyImageCoin.enabled = false;
					this.currencyImageGem.enabled = true;
				}
				else
				{
					this.currencyImageCoin.enabled = true;
					this.currencyImageGem.enabled = false;
				}
				this.descrPriceLabel.text = itemKind.CostOfSaleRange.max.ToString();
			}
			catch (Exception ex)
			{
				Debug.LogError("SellItem.Show(): " + ex.ToString());
			}
		}

		[SerializeField]
		protected Text titleText;

		[SerializeField]
		private Text descrTitle;

		[SerializeField]
		private Text descr;

		[SerializeField]
		private Text buttonMainLabel;

		[SerializeField]
		private EquipmentSlotWithLevel slot;

		[SerializeField]
		private Text descrPriceLabel;

		[SerializeField]
		private Image currencyImageCoin;

		[SerializeField]
		private Image currencyImageGem;

		private static readonly Vector2 FRAME_SIZE = new Vector2(25f, 25f);
	}
}
