/*
 * Client helpers: a coroutine that runs an action after a delay, and a converter that turns a PvP
 * game-end reward into local Reward objects. Hero and item ids are resolved through
 * MultitonBehaviour lookups; ids that don't resolve are logged and left out.
 */
using System.Collections;
using System.Collections.Generic;
using Local;

namespace HAPClient
{
	public static class ClientUtils
	{
		/// <summary>
		/// Must be started as a coroutine. WaitForSeconds uses scaled time, so a time scale of zero
		/// holds the action back. A null action still waits, then does nothing.
		/// </summary>
		public static IEnumerator ActWithDelay(float delay, System.Action act)
		{
			yield return new UnityEngine.WaitForSeconds(delay);

			if (act != null)
				act();
		}

        /// <summary>
        /// Splits one network reward into separate Reward entries, each holding a single kind with
        /// zeros and empty arrays elsewhere. The order is gold, glory, items, heroes, then
        /// diamonds. Any nonzero amount, negative included, adds an entry, and an all-zero reward
        /// gives an empty list. Example: Gold 50, Glory 0, one valid item id and Diamond 3 give
        /// three entries: gold, items, diamonds.
        /// </summary>
        public static IEnumerable<Reward> ConvertNetRewardToLocalReward(Protocol.PvP.GameEnd.RewardInfo reward)
        {
            List<Game.Settings.HeroSettings> heroes = new List<Game.Settings.HeroSettings>();
            if (reward.Heroes != null)
            {
                for (int i = 0; i < reward.Heroes.Length; i++)
                {
                    // A null result means the id is unknown; it is logged and skipped, so the list
                    // can hold fewer heroes than the message.
                    Game.Settings.HeroSettings heroSettings = MultitonBehaviour<object, Game.Settings.HeroSettings>.GetInstance(reward.Heroes[i]);
                    if (heroSettings != null)
                        heroes.Add(heroSettings);
                    else Logger.Warning($"Bad HeroSettings id: {reward.Heroes[i]}");
                }
            }

            List<Game.Settings.ItemSettings> items = new List<Game.Settings.ItemSettings>();
            if (reward.Items != null)
            {
                for (int i = 0; i < reward.Items.Length; i++)
                {
                    Game.Settings.ItemSettings itemSettings = MultitonBehaviour<object, Game.Settings.ItemSettings>.GetInstance(reward.Items[i]);
                    if (itemSettings != null)
                        items.Add(itemSettings);
                    else Logger.Warning($"Bad ItemSettings id: {reward.Items[i]}");
                }
            }

            List<Reward> rewards = new List<Reward>();
            if (reward.Gold != 0)
                rewards.Add(new Reward(reward.Gold, 0, 0, 0, new Game.Settings.ItemSettings[0], new Game.Settings.HeroSettings[0], new Game.Settings.TreasureChestSettings[0]));

            if (reward.Glory != 0)
                rewards.Add(new Reward(0, reward.Glory, 0, 0, new Game.Settings.ItemSettings[0], new Game.Settings.HeroSettings[0], new Game.Settings.TreasureChestSettings[0]));

            if (items.Count > 0)
                rewards.Add(new Reward(0, 0, 0, 0, items.ToArray(), new Game.Settings.HeroSettings[0], new Game.Settings.TreasureChestSettings[0]));

            if (heroes.Count > 0)
                rewards.Add(new Reward(0, 0, 0, 0, new Game.Settings.ItemSettings[0], heroes.ToArray(), new Game.Settings.TreasureChestSettings[0]));
            // Diamonds go in the fourth constructor argument; the third is always zero here.
            if (reward.Diamond != 0)
                rewards.Add(new Reward(0, 0, 0, reward.Diamond, new Game.Settings.ItemSettings[0], new Game.Settings.HeroSettings[0],new Game.Settings.TreasureChestSettings[0]));
            return rewards;
        }
    }
}
