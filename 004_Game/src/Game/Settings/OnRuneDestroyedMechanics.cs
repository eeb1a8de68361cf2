/*
 * Mechanics bound to ON_RUNE_DESTROYED, holding one hero class color.
 */
using Match3.Common;

namespace Game.Settings
{
	[ClassByType("ON_RUNE_DESTROYED")]
	public class OnRuneDestroyedMechanics : AbilityMechanics
	{
		public HeroClass Color => color;

		private HeroClass color;
	}
}
