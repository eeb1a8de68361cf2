/*
 * Effect bound to its type string that exposes no value formula.
 */
namespace Game.Settings
{
	[ClassByType("CHANGE_ABILITY_DAMAGE_MULTIPLIER_PROPORTIONAL_TO_MANA")]
	public class ChangeAbilityDamageMultiplierProportionalToManaEffect : Effect
	{
		public override FormulaSettings ValueFormula => null;
	}
}
