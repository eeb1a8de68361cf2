/*
 * Persists the list of store purchases in PlayerPrefs under "StoreStorage", serialized through
 * Manager. The static constructor loads it and falls back to an empty list when the key is absent
 * or deserializes to null. Add inserts or replaces by receipt, Remove deletes by receipt, and each
 * of them saves at once.
 */
using System;
using Game.Common;
using Local;
using UnityEngine;

// ReSharper disable InconsistentNaming

namespace Match3.Game.Net
{
	public static class StoreStorage
	{
		static StoreStorage()
		{
			if (PlayerPrefs.HasKey("StoreStorage"))
			{
				purchases = Manager.Deserialize<Purchases>(PlayerPrefs.GetString("StoreStorage", "{}"), null);
			}

			if (purchases == null)
			{
				purchases = new Purchases();
			}
		}

		public static void Add(string productId, string receipt, string price, string currency)
		{
			var index = -1;
			for (int i = 0, count = purchases.purchases.Length; i < count; i++)
			{
				if (purchases.purchases[i].receipt == receipt)
				{
					index = i;
					break;
				}
			}

			if (index < 0)
			{
				// No entry has this receipt: grow by one and write at the new last index.
				Array.Resize(ref purchases.purchases, (index = purchases.purchases.Length) + 1);
			}

			// A purchase with a known receipt is replaced whole, its date refreshed.
			purchases.purchases[index] = new Purchase
			{
				productId = productId,
				receipt = receipt,
				price = price,
				currency = currency,
				date = Network.CurrentTimeMillis
			};
			Save();
		}

		internal static Purchase[] Get()
		{
			// Returns the stored array itself; callers see the live entries.
			return purchases.purchases;
		}

		internal static void Remove(string receipt)
		{
			int index = -1;
			for (int i = 0, count = purchases.purchases.Length; i < count; i++)
			{
				if (purchases.purchases[i].receipt == receipt)
				{
					// The match is overwritten by the last entry, so the last slot can be dropped;
					// order is not kept. Example: removing a from [a, b, c] gives [c, b].
					purchases.purchases[index = i] = purchases.purchases[purchases.purchases.Length - 1];
					break;
				}
			}

			if (index < 0)
			{
				return;
			}

			Purchase[] arr = new Purchase[purchases.purchases.Length - 1];
			if (arr.Length > 0)
			{
				Array.Copy(purchases.purchases, arr, arr.Length);
			}
			purchases.purchases = arr;
			Save();
		}

		private static void Save()
		{
			PlayerPrefs.SetString("StoreStorage", Manager.Serialize(purchases));
			PlayerPrefs.Save();
		}

		private static Purchases purchases;

		private class Purchases
		{
			public Purchase[] purchases = new Purchase[0];
		}

		internal class Purchase
		{
			public string productId;

			public string receipt;

			public string price;

			public string currency;

			/// <summary>
			/// -1 until Add sets the current time.
			/// </summary>
			public long date = -1L;
		}
	}
}
