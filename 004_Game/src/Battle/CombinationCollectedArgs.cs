using Match3.Mechanics.Runes;
using Match3.Mechanics.Common;

namespace Battle
{
	// информация о собранной комбинации
	public class CombinationCollectedArgs : AbilityMechanicsArgs
	{
		//за кого игрок собрали руны
		private Player player;
		// тип собранной комбинации
		private HeroClass color;

		// количество рун, требующихся для появления комбинации
		private int amount;

		//количество маны за эту комбинацию
		private int manaForCollectedCombination;

		/// <summary>
		/// Player is the side the runes were collected for; Amount is the rune count required for
		/// the combination, not the count actually matched.
		/// </summary>
		public CombinationCollectedArgs(Player player, HeroClass color, int amount, int manaForCollectedCombination):base(AbilityMechanicsArgs.Type.COMBINATION_COLLECTED)
		{
			this.player = player;

			this.color = color;
			this.amount = amount;
			this.manaForCollectedCombination = manaForCollectedCombination;
		}

		//за кого игрок собрали руны
		public Player Player
		{
			// The side credited with the combination, not necessarily the one whose turn it is.
			get{return player;}
		}
		
		// тип собранной комбинации
		public HeroClass Color
		{
			get { return color; }
		}

		// количество рун, требующихся для появления комбинации
		public int Amount
		{
			// The threshold size for the combination, not how many runes were in the match.
			get { return amount; }
		}

		// количество маны за эту комбинацию
		public int ManaForCollectedCombination
		{
			get { return manaForCollectedCombination; }
		}
	}
}
