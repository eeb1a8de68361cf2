/*
 * Runs a paid or free portal draw that grants one random hero or item. TryUsingPortal runs
 * PortalCoroutine, which checks the chosen currency and draws through Activate and PortalDrop,
 * where pools are weighted by chance. The coroutine then calls PlayerProgress.ApprovePortalUsage,
 * charges the cost, grants a Reward and calls the success callback. After that call, the coroutine
 * reads the received ids from this object's fields, which only this class's ApprovePortalUsage
 * sets.
 */
using System;
using System.Collections;
using System.Linq;
using Game.Common;
using Game.Settings;
using Match3;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Local
{
	using Random = Match3.Random;

	public sealed class Portal
	{
		public enum ResultType
		{
			Successfull,
			NotEnoughGold,
			NotEnoughGems,
			NeedUpdateConfigs,
			InternalError
		}

		public Portal(PlayerProgress player, PortalType type)
		{
			this.player = player;
			this.type = type;
		}

		public void TryUsingPortal(Action<int[], int[]> onReceiveSucceeded, Action<ResultType> onReceiveFailed,
			bool isFreeActivation, BankCurrencyType currency)
		{
			// The portal screen carries the routine; with no screen open (no prefabs) Coroutiner does.
			var state = StateManager.Current as PortalScreen;
			var routine = PortalCoroutine(onReceiveSucceeded, onReceiveFailed, isFreeActivation, currency);
			if (state != null)
				state.StartCoroutine(routine);
			else
				Coroutiner.StartCoroutine(routine);
		}

		public void ApprovePortalUsage(ResultType status, int[] heroesIds, int[] itemsIds)
		{
			// Stores a draw result; the coroutine reads these ids and then resets them.
			isPortalOpened = true;
			portalUsageStatus = status;
			receivedHeroes = heroesIds;
			receivedItems = itemsIds;
		}

		private IEnumerator PortalCoroutine(Action<int[], int[]> onReceiveSucceeded, Action<ResultType> onReceiveFailed,
			bool isFreeActivation, BankCurrencyType currency)
		{
			Debug.Log("Starting portal coroutine");
			yield return null;

			// Free activations skip both the check and the charge; a currency other than Coin or
			// Diamond is neither checked nor charged.
			if (!isFreeActivation)
				switch (currency)
				{
					case BankCurrencyType.Coin:
						if (PlayerProgress.Instance.Gold < PortalSettings.Instance.Cost)
						{
							// The failure callback runs one frame later.
							yield return null;
							onReceiveFailed(ResultType.NotEnoughGold);
							yield break;
						}

						break;
					case BankCurrencyType.Diamond:
						if (PlayerProgress.Instance.Diamond < PortalSettings.Instance.GemCost)
						{
							yield return null;
							onReceiveFailed(ResultType.NotEnoughGems);
							yield break;
						}

						break;
				}

			int[] heroes = null;
			int[] items = null;
			// Activate assigns empty arrays on failure, so Length is never read on null; an empty
			// draw is reported as InternalError.
			Activate(type, out heroes, out items);
			var heroesOrItemsReceived = heroes.Length > 0 || items.Length > 0;
			portalUsageStatus = heroesOrItemsReceived ? ResultType.Successfull : ResultType.InternalError;
			if (portalUsageStatus != ResultType.Successfull)
			{
				Debug.LogErrorF("Portal usage failed: {0}", portalUsageStatus);
				onReceiveFailed(portalUsageStatus);
				yield break;
			}

			PlayerProgress.Instance.ApprovePortalUsage(portalUsageStatus, heroes, items);

			// The cost is taken only after a successful draw, so a failed draw leaves gold and
			// diamonds untouched.
			if (!isFreeActivation)
				switch (currency)
				{
					case BankCurrencyType.Coin:
						player.Gold -= PortalSettings.Instance.Cost;
						break;
					case BankCurrencyType.Diamond:
						player.Diamond -= PortalSettings.Instance.GemCost;
						break;
				}

			Debug.Log("Portal chest received");

			var allReceivedHeroes = receivedHeroes;
			var allReceivedItems = receivedItems;

			// Clears the stored result so a later run cannot reuse this draw.
			portalUsageStatus = ResultType.InternalError;
			receivedHeroes = null;
			receivedItems = null;

			// The reward carries no currency, only the drawn ids mapped to settings.
			var delta = new Reward(0, 0, 0, 0,
				allReceivedItems.Select(i => ItemSettings.GetInstance(i)).ToArray(),
				allReceivedHeroes.Select(i => HeroSettings.GetInstance(i)).ToArray(),
				new TreasureChestSettings[0]);
			player.TakeReward(delta);
			onReceiveSucceeded(allReceivedHeroes, allReceivedItems);

			GameAnalyticsTracker.ActivatePortal(allReceivedItems, allReceivedHeroes, isFreeActivation);
			GameAnalyticsTracker.ObtainGameRewardFromPlace(delta, GameAnalyticsTracker.ObtainPlace.Portal, 0);
			Debug.Log("Portal coroutine over");
		}

		private static bool Activate(PortalType type, out int[] heroes, out int[] items)
		{
			// Picks a pool of this portal type by weight, then an id from it. A missing pool or
			// negative id gives two empty arrays and false; otherwise the pool's type places the
			// id in heroes or items.
			var pools = PortalPoolSettings.AllInstances.Where(o => o.TypePortal == type).ToArray();
			var dropper = new PortalDrop(PlayerProgress.Instance, pools);
			var pool = dropper.RandomPool;
			if (pool == null)
			{
				heroes = new int[0];
				items = new int[0];
				return false;
			}

			var reward = pool.RandomItem;
			if (reward < 0)
			{
				heroes = new int[0];
				items = new int[0];
				return false;
			}

			heroes = pool.Type == PortalPoolSettings.PoolType.Heroes ? new[] {reward} : new int[0];
			items = pool.Type == PortalPoolSettings.PoolType.Items ? new[] {reward} : new int[0];
			return true;
		}

		private PlayerProgress player;
		private PortalType type;
		private bool isPortalOpened;
		private ResultType portalUsageStatus = ResultType.InternalError;
		private int[] receivedHeroes;
		private int[] receivedItems;

		internal sealed class PortalDrop
		{
			public PortalDrop(PlayerProgress player, params PortalPoolSettings[] pools)
			{
				// Heroes are added to the MakeCopy results, not to the pools passed in.
				this.pools = new PortalPoolSettings[pools.Length];
				for (int i = 0, imax = pools.Length; i < imax; i++)
					this.pools[i] = pools[i].MakeCopy();
				// Each owned hero goes to the first hero pool of its rarity; heroes with no such
				// pool are skipped.
				lock (player)
				{
					foreach (var hero in player.HeroesInSquadAndCollection)
					{
						var acceptablePool = this.pools.FirstOrDefault(p => p.Type == PortalPoolSettings.PoolType.Heroes
						                                                    && p.Rarity == hero.Settings.Rarity);
						if (acceptablePool != null)
							acceptablePool.AddHero(hero.Settings);
					}
				}

				// Summed after Initialize, so each pool's chance counts as it stands once heroes
				// were added.
				totalChance = 0;
				foreach (var pool in this.pools)
				{
					pool.Initialize();
					totalChance += pool.Chance;
				}
			}

			public PortalPoolSettings RandomPool
			{
				get
				{
					if (totalChance < 1)
						return null;
					// Walks rnd down by each pool's chance. With chances 5 and 3, totalChance is
					// 8: rnd 6 skips pool 0 and becomes 1, which is below 3, so pool 1 wins.
					int rnd = Random.Range(0, totalChance);
					for (int i = 0, imax = pools.Length; i < imax; i++)
					{
						if (pools[i].Chance > rnd)
							return pools[i];
						rnd -= pools[i].Chance;
					}

					// Reached only when rnd is not below the summed chances.
					return pools[pools.Length - 1];
				}
			}

			private readonly PortalPoolSettings[] pools;
			private readonly int totalChance;
		}
	}
}
