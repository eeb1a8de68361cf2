/*
 * Mechanics bound to ON_MANA_FOR_COMBINATION_COLLECTED, holding a mana amount, a hero class color
 * and a Collector choice.
 */
using Match3.Common;

namespace Game.Settings
{
	[ClassByType("ON_MANA_FOR_COMBINATION_COLLECTED")]
	public class OnManaForCombinationCollected : AbilityMechanics
	{
		public int Mana => mana;
		public HeroClass Color => color;
		public Collector ComboCollector => collector;

		private int mana;
		private HeroClass color;
		private Collector collector;
	}
}
