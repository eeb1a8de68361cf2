/*
 * Grants a random daily reward. A coroutine, run on the hub screen or on a fallback runner, waits
 * one frame, draws a weighted pool from all registered pool settings and then draws a reward from
 * that pool. A reward with no heroes, items, chests, gold or diamonds counts as a failure and goes
 * to the failure callback. Otherwise the player's progress records it and the success callback
 * gets a new Reward built from its fields.
 */
using System;
using System.Collections;
using System.Linq;
using Game.Common;
using Game.Settings;
using Random = Match3.Random;

namespace Local
{
	public sealed class DailyBonus
	{
		/// <summary>
		/// Keeps its own copies of the pools, made by MakeCopy and then initialized, plus the sum
		/// of their chances for weighted picking.
		/// </summary>
		internal sealed class DailyBonusDrop
		{
			public DailyBonusDrop(PlayerProgress player, params DailyBonusPoolSettings[] pools)
			{
				this.pools = new DailyBonusPoolSettings[pools.Length];

				for (int i=0,li=pools.Length;i<li;i++)
				{
					this.pools[i] = pools[i].MakeCopy();
				}

				totalChance = 0;

				foreach (DailyBonusPoolSettings setting in this.pools)
				{
					setting.Initialize();
					totalChance += setting.Chance;
				}
			}
			
			public DailyBonusPoolSettings RandomPool
			{
				get 
				{
					// A total below one leaves nothing to draw, so no pool is chosen.
					if (totalChance < 1) return null;
					
					// Draws a value from 0 to total-1 and walks the pools, subtracting each
					// chance. With chances 3, 5 and 2, a draw of 6 skips the first pool (6 becomes
					// 3) and lands in the second, since 5 > 3.
					int randValue = Random.Range(0, totalChance);
					
					for (int i=0, li = pools.Length;i<li;i++)
					{
						if (pools[i].Chance > randValue) return pools[i];
						randValue -= pools[i].Chance;
					}
					
					return pools[pools.Length-1];
				}
			}
			
			private readonly DailyBonusPoolSettings[] pools;
			private readonly int totalChance;
		}

		public enum ResultType {
			Successfull    = 0,
			InternalError  = 1
		}
        
    public DailyBonus(PlayerProgress player)
		{
      this.player = player;
		}
		
 		public void TryOpenDailyBonus(Action<Reward> onReceiveSucceeded, Action<ResultType> onReceiveFailed)
    {
			// The hub carries the routine; with no screen open (no prefabs) Coroutiner does.
			StateHub state = StateManager.Current as StateHub;
			var routine = DailyBonusCoroutine(onReceiveSucceeded, onReceiveFailed);
			if (state != null)
				state.StartCoroutine(routine);
			else
				Coroutiner.StartCoroutine(routine);
    }

		public void ApproveDailyBonusUsage(ResultType status, Game.Settings.Reward reward)
		{
			isDailyChestOpened     = true;
			dailyBonusUsageStatus  = status;
			this.reward            = reward;
		}

		IEnumerator DailyBonusCoroutine(Action<Reward> onReceiveSucceeded, Action<ResultType> onReceiveFailed)
    {
			Debug.Log("Starting daily bonus coroutine");

			// Yields once, so the rest runs on a later frame after TryOpenDailyBonus has returned.
			yield return null;

			reward    = Activate();
			// Glory and MaxTurns alone do not count as a usable reward.
			dailyBonusUsageStatus = reward != null && ((reward.Heroes != null && reward.Heroes.Length > 0) || 
																								 (reward.Items != null && reward.Items.Length > 0) || 
																								 (reward.TreasureChests != null && reward.TreasureChests.Length > 0) || 
																								 reward.Gold > 0 || 
																								 reward.Diamond > 0) ? ResultType.Successfull : ResultType.InternalError;

			if (dailyBonusUsageStatus != ResultType.Successfull)
			{
				Debug.LogErrorF("Daily Bonus usage failed: {0}", dailyBonusUsageStatus);
				onReceiveFailed(dailyBonusUsageStatus);
				yield break;
			}

			PlayerProgress.Instance.ApproveDailyBonusUsage(dailyBonusUsageStatus, reward);
			Debug.Log("Daily bonus chest received");
			// The stored status goes back to its InternalError default once the reward has been
			// approved.
			dailyBonusUsageStatus = ResultType.InternalError;

			// The callback receives a fresh Reward built from the drawn reward's fields, including
			// Glory and MaxTurns.
			Reward playerReward = new Reward(reward.Gold, reward.Glory, reward.MaxTurns, reward.Diamond, reward.Items, reward.Heroes, reward.TreasureChests);
			onReceiveSucceeded(playerReward);

			Debug.Log("Portal coroutine over");
		}

    private static Game.Settings.Reward Activate()
    {
      DailyBonusPoolSettings[] settingsBase = MultitonBehaviour<object, DailyBonusPoolSettings>.AllInstances.ToArray();
    
      DailyBonusDrop drop = new DailyBonusDrop(PlayerProgress.Instance, settingsBase);
			DailyBonusPoolSettings setting = drop.RandomPool;

      return (setting != null) ? setting.RandomItem : null;
    }

    private PlayerProgress player = null;
		private Game.Settings.Reward reward = null;

		private ResultType dailyBonusUsageStatus = ResultType.InternalError;
    private bool isDailyChestOpened = false;
	}
}
