/*
 * Mechanics bound to ON_MANA_PERCENT, holding a mana percent formula.
 */
namespace Game.Settings
{
	[ClassByType("ON_MANA_PERCENT")]
	public class OnManaPercentMechanics : AbilityMechanics
	{
		public FormulaSettings ManaPercent => manaPercent;

		private FormulaSettings manaPercent;
	}
}
