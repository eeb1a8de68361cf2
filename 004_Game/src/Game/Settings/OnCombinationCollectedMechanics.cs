/*
 * Mechanics bound to ON_COMBINATION_COLLECTED, holding a hero class color and a Collector choice.
 */
using Match3.Common;

namespace Game.Settings
{
	[ClassByType("ON_COMBINATION_COLLECTED")]
	public class OnCombinationCollectedMechanics : AbilityMechanics
	{
		public HeroClass Color => color;
		public Collector ComboCollector => collector;

		private HeroClass color;
		private Collector collector;
	}
}
