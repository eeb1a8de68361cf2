/*
 * Describes a reward: gold, diamonds, glory, squad slots, a turn limit, and arrays of item, hero
 * and chest settings. Numeric fields default to -1, and the arrays default to null. MakeCopy makes
 * a copy, and ToString prints the amounts and ids for logs.
 */
using System.Linq;
using Game.Common;
using Game.Settings;

namespace Game.Settings
{
	public sealed class Reward
	{
		private int maxTurns = -1;
		private ItemSettings[] items;
		private int glory = -1;
		private HeroSettings[] heroes;
		private int soft = -1;
		private int hard = -1;
		private int squadSlots = -1;
		private TreasureChestSettings[] chests;

		public int Gold { get { return soft; } }
		public int Diamond { get { return hard; } }
		public int Glory { get { return glory; } }
		public int SquadSlots { get { return squadSlots; } }
		public ItemSettings[] Items { get { return items; } }
		public HeroSettings[] Heroes { get { return heroes; } }
		public TreasureChestSettings[] TreasureChests { get { return chests; } }

		public int MaxTurns { get { return maxTurns; } }

		/// <summary>
		/// Copies the scalars but shares the same array instances, so changing an element of the
		/// copy's arrays also changes the original.
		/// </summary>
		public Reward MakeCopy()
		{
			var res = new Reward()
			{
				maxTurns = maxTurns,
				glory = glory,
				soft = soft,
				hard = hard,
				squadSlots = squadSlots,
				items = items,
				heroes = heroes,
				chests = chests
			};
			return res;
		}

		public override string ToString()
		{
			var i = string.Empty;
			// Null arrays are printed as empty. MaxTurns is not included.
			i = string.Format(
				"Reward: glory: {0}, gold: {1}, slots: {2}, items: {3}, heroes: {4}, chests: {5}, diamond: {6}", 
				glory, 
                Gold, 
                SquadSlots,
                string.Join(",", (items ?? new ItemSettings[0]).Select(x => x.Id.ToString()).ToArray()),
                string.Join(",", (heroes ?? new HeroSettings[0]).Select(x => x.Id.ToString()).ToArray()),
                string.Join(",", (chests ?? new TreasureChestSettings[0]).Select(x => x.Id.ToString()).ToArray()),
                Diamond
			);
			return i;
		}
	}
}
