/*
 * Effect bound to its type string whose ValueFormula is null.
 */
namespace Game.Settings
{
	[ClassByType("DEAL_DAMAGE_PROPORTIONAL_TO_MANA_LEVEL")]
	public class DealDamageProportionalToOwnerManaEffect : Effect
	{
		public override FormulaSettings ValueFormula => null;
	}
}
