/*
 * Mechanics bound to CHARGE_ON_RUNE_DESTROYED; it derives straight from AbilityMechanics, so
 * ManaCost stays null and it is never active.
 */
namespace Game.Settings
{
	using Match3.Common;

	[ClassByType("CHARGE_ON_RUNE_DESTROYED")]
	public class ChargeOnRunesDestroyedMechanics : AbilityMechanics
	{
		public HeroClass Color => color;
		public int RuneAmountPerOnePoint => runeAmountPerOnePoint;
		public int EffectLevel => effectLevel;

		private HeroClass color;
		private int runeAmountPerOnePoint;
		private int effectLevel;
	}
}
