/*
 * Weighted pool of daily bonus rewards. Items come from configuration; Initialize must run before
 * RandomItem, turning each item's weight into a cumulative start offset and summing the weights
 * into totalChance. RandomItem then draws a number in that range and maps it back to an item.
 * MakeCopy duplicates the pool, including the prepared table, and ContainsID looks up an item by
 * its numeric id given as a string.
 */
using UnityEngine;

namespace Game.Settings
{
	using Common;

	public sealed class DailyBonusPoolSettings : Info<DailyBonusPoolSettings>
	{

		#region Public properties
		public int Chance => chance;
		public Reward RandomItem
		{
			get
			{
				// Null until Initialize has run.
				if (chancedItems == null)
				{
					return null;
				}

				// Example: weights 50, 30, 20 give offsets 0, 50, 80 and total 100; a lot of 65
				// skips offset 50, stops at 80 and returns the second item.
				int lot = Match3.Random.Range(0, totalChance);
				// Starts at 1 because the item before the first offset above lot is the one whose
				// range holds lot.
				for (int i = 1, count = chancedItems.Length; i < count; i++)
				{
					if (chancedItems[i].Chance > lot)
					{
						return chancedItems[i - 1].Reward;
					}
				}

				// Reached when lot lies at or past the last offset, for example 90 in the case
				// above.
				return chancedItems[chancedItems.Length - 1].Reward;
			}
		}
		#endregion // Public properties

		#region Configuration methods

		/// <summary>
		/// Initializes after configuration load
		/// </summary>
		public void Initialize()
		{
			chancedItems = new DailyBonusItem[items.Length];
			totalChance = 0;

			for (int i = 0, count = items.Length; i < count; i++)
			{
				// Chance here stores the running total before this item, not the item's own
				// weight.
				chancedItems[i] = new DailyBonusItem(items[i].Id, totalChance, items[i].Reward);
				totalChance += items[i].Chance;
			}
		}

		/// <summary>
		/// Items and the prepared table are copied item by item; each DailyBonusItem copy also
		/// copies its reward.
		/// </summary>
		public DailyBonusPoolSettings MakeCopy()
		{
			DailyBonusPoolSettings copy = new DailyBonusPoolSettings
			{
				chance = chance,
				totalChance = totalChance,
				items = new DailyBonusItem[items.Length]
			};

			for (int i = 0, count = items.Length; i < count; i++)
			{
				copy.items[i] = items[i] == null ? null : items[i].MakeCopy();
			}

			if (chancedItems != null)
			{
				copy.chancedItems = new DailyBonusItem[chancedItems.Length];
				for (int i = 0, count = chancedItems.Length; i < count; i++)
				{
					copy.chancedItems[i] = chancedItems[i] == null ? null : chancedItems[i].MakeCopy();
				}
			}
			else
			{
				copy.chancedItems = null;
			}

			return copy;
		}

		/// <summary>
		/// Defaults to this pool when none is passed; matches by comparing each item's Id,
		/// converted to a string, with ID.
		/// </summary>
		public bool ContainsID(string ID = "", DailyBonusPoolSettings pool = null)
		{
			if (pool == null)
			{
				pool = this;
			}

			for (int i = 0; i < pool.items.Length; i++)
			{
				if (pool.items[i].Id.ToString() == ID)
				{
					Debug.Log("TYTYTYT " + pool.items[i].Id.ToString() + " Looking for " + ID);
					return true;
				}
				else
				{
					Debug.Log("TYTYTYT " + pool.items[i].Id.ToString() + " Looking for " + ID);
				}
			}

			return false;
		}
		#endregion // Configuration methods



		/// <summary>
		/// One pool entry; after Initialize, Chance holds the cumulative offset instead of the
		/// weight.
		/// </summary>
		public sealed class DailyBonusItem
		{
			#region Public properties
			public int Id => pid;
			public int Chance => chance;
			public Reward Reward => reward;
			#endregion // Public properties

			#region Configuration data
			private int pid = -1;
			private int chance;
			private Reward reward;
			#endregion // Configuration data

			#region Constructors
			private DailyBonusItem()
			{
			}

			public DailyBonusItem(int id, int chance, Reward reward)
			{
				pid = id;
				this.chance = chance;
				// The reward is copied, so later changes to the caller's reward do not reach this
				// item.
				this.reward = reward.MakeCopy();
			}
			#endregion // Constructors

			public DailyBonusItem MakeCopy()
			{
				return new DailyBonusItem(pid, chance, reward);
			}
		}

		#region Legacy config
		/// <summary>
		/// Derived at runtime by Initialize from items.
		/// </summary>
		[Ignore]
		private DailyBonusItem[] chancedItems;
		[Ignore]
		private int totalChance;

		private int pid = -1;
		private int chance = 0;
		private DailyBonusItem[] items = new DailyBonusItem[0];
		#endregion
	}
}
