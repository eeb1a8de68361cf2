/*
 * Effect whose per-rune damage formula is its ValueFormula; by default it covers every color
 * through HeroClass.All, destroys runes and sets MaxHeroLevelForRuneDestruction to 9.
 */
using Match3.Common;

namespace Game.Settings
{
	[ClassByType("DEAL_DAMAGE_PROPORTIONAL_TO_RUNE_AMOUNT")]
	public class DealDamageProportionalRuneAmountEffect : Effect
	{
		public HeroClass Color => color;
		public FormulaSettings DamagePerRune => damagePerRune;
		public bool DestroyRunes => destroyRunes;
		public int MaxHeroLevelForRuneDestruction => maxHeroLevelForRuneDestruction;
		public override FormulaSettings ValueFormula => damagePerRune;

		private FormulaSettings damagePerRune;
		private HeroClass color = HeroClass.All;
		private bool destroyRunes = true;
		private int maxHeroLevelForRuneDestruction = 9;
	}
}
